// Stand-in for the game engine (no engine runs here): Collision, what OnCollisionEnter receives.
namespace UnityEngine
{
    public class Collision
    {
        readonly Collider m_Collider;
        readonly Rigidbody m_Rigidbody;
        readonly Vector3 m_RelativeVelocity;

        internal Collision(Collider other, Vector3 relativeVelocity)
        {
            m_Collider = other;
            m_Rigidbody = other.attachedRigidbody;
            m_RelativeVelocity = relativeVelocity;
        }

        // The collider hit, its body, and the body's object (the collider's own when it has no body).
        public Collider collider { get { return m_Collider; } }
        public Rigidbody rigidbody { get { return m_Rigidbody; } }
        public Transform transform { get { return m_Rigidbody != null ? m_Rigidbody.transform : m_Collider.transform; } }
        public GameObject gameObject { get { return m_Rigidbody != null ? m_Rigidbody.gameObject : m_Collider.gameObject; } }
        public Vector3 relativeVelocity { get { return m_RelativeVelocity; } }
    }
}
