// Stand-in for the game engine (no engine runs here): Canvas and CanvasGroup, stores of the UI root's settings.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public float planeDistance = 100f;
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool blocksRaycasts = true;
        public bool interactable = true;
    }
}
