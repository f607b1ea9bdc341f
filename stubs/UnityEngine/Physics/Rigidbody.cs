// Stand-in for the game engine (no engine runs here): Rigidbody, a body the physics step moves, ForceMode and RigidbodyConstraints.
using System;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    [Flags]
    public enum RigidbodyConstraints
    {
        FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotation = 112
    }

    public class Rigidbody : Component
    {
        [SerializeField] float m_Mass = 1f;
        [SerializeField] bool m_IsKinematic;
        [SerializeField] bool m_UseGravity = true;
        [SerializeField] RigidbodyConstraints m_Constraints;
        // Motion state is not serialized, so a copy starts at rest.
        [NonSerialized] Vector3 m_Velocity;
        [NonSerialized] Vector3 pendingAcceleration;   // Force / mass and Acceleration, applied over the next step
        [NonSerialized] Vector3 pendingVelocityChange; // Impulse / mass and VelocityChange, applied at the next step
        [NonSerialized] bool hasTargetPosition, hasTargetRotation;
        [NonSerialized] Vector3 targetPosition;
        [NonSerialized] Quaternion targetRotation;

        public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        public float mass { get { return m_Mass; } set { m_Mass = Math.Max(value, 1e-7f); } }
        public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
        // Frozen position axes keep no velocity and are not moved by the step (no rotation is simulated).
        public RigidbodyConstraints constraints { get { return m_Constraints; } set { m_Constraints = value; } }

        // The body's pose is its transform's; setting it teleports.
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        // A kinematic body reaches the target at the next physics step; a dynamic one is teleported at once.
        public void MovePosition(Vector3 position)
        {
            if (m_IsKinematic) { targetPosition = position; hasTargetPosition = true; }
            else transform.position = position;
        }

        public void MoveRotation(Quaternion rot)
        {
            if (m_IsKinematic) { targetRotation = rot; hasTargetRotation = true; }
            else transform.rotation = rot;
        }

        // Forces act at the next step; they do nothing on a kinematic or inactive body.
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (m_IsKinematic || !gameObject.activeInHierarchy)
                return;
            switch (mode)
            {
                case ForceMode.Force: pendingAcceleration += force / m_Mass; break;
                case ForceMode.Acceleration: pendingAcceleration += force; break;
                case ForceMode.Impulse: pendingVelocityChange += force / m_Mass; break;
                case ForceMode.VelocityChange: pendingVelocityChange += force; break;
            }
        }

        // The push acts at the point of the body's colliders nearest the explosion (the centre of mass
        // when the explosion is inside them or there are none), away from the explosion moved down by
        // upwardsModifier, falling off linearly to nothing at explosionRadius (radius 0: no falloff).
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius,
            float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            if (m_IsKinematic || !gameObject.activeInHierarchy)
                return;
            Vector3 point = Vector3.zero, massCentre = Vector3.zero;
            float best = float.MaxValue, volume = 0f;
            bool inside = false;
            foreach (Collider c in GetComponentsInChildren<Collider>())
            {
                if (!c.enabled || !ReferenceEquals(c.attachedRigidbody, this))
                    continue;
                float v = c.WorldVolume();
                massCentre += c.WorldCenter() * v;
                volume += v;
                bool contains;
                Vector3 p = c.ClosestPointWorld(explosionPosition, out contains);
                inside |= contains;
                float d = (p - explosionPosition).sqrMagnitude;
                if (d < best) { best = d; point = p; }
            }
            massCentre = volume > 0f ? massCentre / volume : transform.position;
            if (inside || best == float.MaxValue)
                point = massCentre;
            float distance = (point - explosionPosition).magnitude;
            if (explosionRadius > 0f && distance > explosionRadius)
                return;
            float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            Vector3 from = explosionPosition;
            from.y -= upwardsModifier;
            AddForce((point - from).normalized * (explosionForce * falloff), mode);
        }

        // Step (1) for this body: kinematic ones take their targets, dynamic ones integrate.
        internal void Integrate(float dt)
        {
            if (m_IsKinematic)
            {
                if (hasTargetPosition) transform.position = targetPosition;
                if (hasTargetRotation) transform.rotation = targetRotation;
            }
            else
            {
                if (m_UseGravity)
                    m_Velocity += Physics.gravity * dt;
                m_Velocity = Free(m_Velocity + pendingAcceleration * dt + pendingVelocityChange);
                transform.position += m_Velocity * dt;
            }
            hasTargetPosition = hasTargetRotation = false;
            pendingAcceleration = pendingVelocityChange = Vector3.zero;
        }

        // v with the components along frozen position axes removed.
        internal Vector3 Free(Vector3 v)
        {
            if ((m_Constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
            if ((m_Constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
            if ((m_Constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
            return v;
        }
    }
}
