using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Cheats
{
    /// <summary>
    /// Label for the shared UiFps.Show flag, refreshed every frame so changes made elsewhere also
    /// show.
    /// </summary>
    public class ShowFps : MonoBehaviour
    {
        [Header(EditorAttentionHeaders.EditorFilledValues)]
        public Text Text;
    
        // Start is called before the first frame update
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
            if (UiFps.Show)
            {
                Text.text = "Enabled";
            }
            else
            {
                Text.text = "Disabled";
            }
        }

        public void ButtonSwitch()
        {
            // Show is static, so this toggles every UiFps at once.
            UiFps.Show = !UiFps.Show;
        }
    }
}
