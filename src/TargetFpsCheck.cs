/*
 * Debug control that shows Application.targetFrameRate each frame and sets it from the input field
 * when the text is an integer.
 */
using UnityEngine;
using UnityEngine.UI;

public class TargetFpsCheck : MonoBehaviour
{
    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public Text Text;
    public InputField Input;

    private static int TargetFps = 60;

    void Start()
    {
        TargetFps = Application.targetFrameRate;
    }

    void Update()
    {
        Text.text = Application.targetFrameRate + " fps";
    }

    public void ButtonSet()
    {
        int fps = 0;
        if (int.TryParse(Input.text, out fps))
        {
            TargetFps = fps;
            Application.targetFrameRate = TargetFps;
        }
    }
}
