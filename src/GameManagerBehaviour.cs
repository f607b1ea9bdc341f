/*
 * Mirrors the app's paused state into GameManager.Suspended whenever it is paused or resumed.
 */
using UnityEngine;

public class GameManagerBehaviour : MonoBehaviour
{
    private void OnApplicationPause(bool pause)
    {
        GameManager.Suspended = pause;
    }
}
