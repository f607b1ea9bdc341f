/*
 * Button handlers that forward to GameManager's save and load.
 */
using UnityEngine;

public class SaveCheck : MonoBehaviour
{
    public void ButtonSave()
    {
        GameManager.Save();
    }

    public void ButtonLoad()
    {
        GameManager.Load();
    }
}
