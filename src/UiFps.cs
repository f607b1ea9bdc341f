/*
 * Shows the frame rate as text, computed each frame from the unscaled frame time. The static Show
 * is shared by every instance and is flipped by ShowFps.ButtonSwitch. Each Update activates or
 * deactivates the Canvas to match Show.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UiFps : MonoBehaviour
{
    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public Text Text;
    public bool StartVisible;

    [Header(EditorAttentionHeaders.OptionallyEditorFilledValues)]
    public Canvas Canvas;

    public int Fps { get; private set; }
    public static bool Show = true;

    // Start is called before the first frame update
    void Start()
    {
        // Start overwrites the shared flag with this component's StartVisible, so the last
        // instance to start wins.
        Show = StartVisible;
        Text.enabled = Show;
    }

    // Update is called once per frame
    void Update()
    {
        if (Show && !Canvas.gameObject.activeSelf)
        {
            Canvas.gameObject.SetActive(true);
        }
        else if (!Show && Canvas.gameObject.activeSelf)
        {
            Canvas.gameObject.SetActive(false);
        }

        Text.enabled = Show;

        if (Text.isActiveAndEnabled)
        {
            // Unscaled time keeps the reading independent of timeScale; a frame of 0.016 s gives
            // 62.5, truncated to 62.
            float fps = (1 / Time.unscaledDeltaTime);
            Fps = (int)fps;
            Text.text = Fps.ToString() + " FPS";
        }
    }
}
