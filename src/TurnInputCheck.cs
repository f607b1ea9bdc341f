/*
 * Debug control that shows the tower's TurnInput and sets its TouchTurnSpeed from an integer typed
 * into a field. Speed and FirstAssignment are static, so once a value is set, Start reapplies it
 * to the tower in each newly loaded scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class TurnInputCheck : MonoBehaviour
{
    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public Text Text;
    public InputField SpeedInput;

    private static float Speed = 1f;
    private static bool FirstAssignment = false;

    void Start()
    {
        if (Tower.SceneInstance != null && FirstAssignment)
        {
            Tower.SceneInstance.TouchTurnSpeed = Speed;
        }
    }

    void Update()
    {
        Tower tower = Tower.SceneInstance;
        if (tower == null)
        {
            Text.text = "nav";
        }
        else
        {
            Text.text = tower.TurnInput.ToString();
        }
    }

    public void ButtonSetSpeed()
    {
        int speed = 0;
        if (int.TryParse(SpeedInput.text, out speed))
        {
            Speed = speed;
            if (Tower.SceneInstance != null)
            {
                Tower.SceneInstance.TouchTurnSpeed = speed;
            }
            FirstAssignment = true;
        }
    }
}
