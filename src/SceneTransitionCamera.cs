/*
 * Exposes the scene's transition camera through a static SceneInstance set in Awake, with Active
 * toggling the camera's GameObject.
 */
using UnityEngine;

public class SceneTransitionCamera : MonoBehaviour
{
    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public Camera Camera;

    public bool Active
    {
        get
        {
            return this.Camera.gameObject.activeSelf;
        }
        set
        {
            this.Camera.gameObject.SetActive(value);
        }
    }

    public static SceneTransitionCamera SceneInstance{ get; private set; }

    private void Awake()
    {
        SceneInstance = this;
    }
}
