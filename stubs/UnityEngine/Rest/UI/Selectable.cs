// Stand-in for the game engine (no engine runs here): Selectable, Button, Slider and InputField, the UI's interactive elements.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;

        public Graphic targetGraphic { get; set; }

        // Interactable itself and not blocked by a CanvasGroup on it or above it.
        public virtual bool IsInteractable()
        {
            if (!interactable)
                return false;
            for (Transform t = transform; t != null; t = t.parent)
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                    if (g.enabled && !g.interactable)
                        return false;
            return true;
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        float min = 0f, max = 1f, current;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float minValue
        {
            get { return min; }
            set { if (min != value) { min = value; Set(current); } }
        }

        public float maxValue
        {
            get { return max; }
            set { if (max != value) { max = value; Set(current); } }
        }

        public virtual float value
        {
            get { return current; }
            set { Set(value); }
        }

        // Clamped to [minValue, maxValue]; onValueChanged is raised only when the stored value changes.
        void Set(float input)
        {
            float v = input < min ? min : input > max ? max : input;
            if (current == v)
                return;
            current = v;
            onValueChanged.Invoke(v);
        }
    }

    public class InputField : Selectable
    {
        string content = "";

        public string text
        {
            get { return content; }
            set { content = value ?? ""; }
        }
    }
}
