// Stand-in for the game engine (no engine runs here): Graphic, Image and Text, UI elements that store what they would draw.
namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
    }

    public class Image : Graphic
    {
        float fill = 1f;

        public Sprite sprite { get; set; }

        public float fillAmount
        {
            get { return fill; }
            set { fill = value < 0f ? 0f : value > 1f ? 1f : value; }
        }
    }

    public class Text : Graphic
    {
        string content = "";

        public virtual string text
        {
            get { return content; }
            set { content = value ?? ""; }
        }
    }
}
