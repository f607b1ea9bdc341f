/*
 * Debug control that shows the current screen size each frame and applies a typed width and height
 * in fullscreen.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResolutionCheck : MonoBehaviour
{
    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public Text Text;
    public InputField WidthInput;
    public InputField HeightInput;

    void Start()
    {
    }

    void Update()
    {
        Text.text = "w: " + Screen.width + " h: " + Screen.height;
    }

    public void ButtonSetResolution()
    {
        int w = Screen.width;
        int h = Screen.height;
        bool ok = false;
        // Both fields must parse. If only the width parses, the resolution is left unchanged.
        if (int.TryParse(WidthInput.text, out w) && int.TryParse(HeightInput.text, out h))
        {
            ok = true;
        }

        if (ok) {
            Screen.SetResolution(w, h, true);
        }
    }
}
