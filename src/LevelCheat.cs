/*
 * Debug control that shows GameManager.Level each frame. On button press it sets the level to the
 * input field's number; text that is not an integer is ignored.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelCheat : MonoBehaviour
{
    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public Text Text;
    public InputField Input;

    void Start()
    {
    }

    void Update()
    {
        Text.text = GameManager.Level.ToString();
    }

    public void ButtonSet()
    {
        int level = 0;
        if (int.TryParse(Input.text, out level))
        {
            GameManager.Level = level;
        }
    }
}
