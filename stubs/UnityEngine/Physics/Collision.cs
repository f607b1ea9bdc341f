// Stand-in for the game engine (no engine runs here): Collision, what OnCollisionEnter receives.
namespace UnityEngine
{
    public class Collision
    {
        readonly Collider m_Collider;

        internal Collision(Collider other)
        {
            m_Collider = other;
        }

        // The collider hit.
        public Collider collider { get { return m_Collider; } }
    }
}
