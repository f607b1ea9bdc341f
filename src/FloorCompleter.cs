/*
 * Any collider entering this trigger completes the linked floor, then the trigger deactivates
 * itself so it fires once.
 */
using UnityEngine;

public class FloorCompleter : MonoBehaviour
{
    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public Floor Floor;

    private void OnTriggerEnter(Collider other)
    {
        Floor.Complete();
        gameObject.SetActive(false);
    }
}
