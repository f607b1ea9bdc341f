// Stand-in for the game engine (no engine runs here): TextMeshProUGUI, a UI text element that stores its text.
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : Graphic
    {
        public string text { get; set; } = "";
    }
}
