// Stand-in for the game engine (no engine runs here): AnimatorStateInfo, a snapshot of an Animator's current state.
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        readonly string stateName;

        internal AnimatorStateInfo(string name, float normalizedTime)
        {
            stateName = name;
            this.normalizedTime = normalizedTime;
        }

        public float normalizedTime { get; }

        // The engine accepts the state's name or its full path in the base layer.
        public bool IsName(string name)
        {
            return stateName != null && (name == stateName || name == "Base Layer." + stateName);
        }
    }
}
