// Stand-in for the game engine (no engine runs here): Collider, BoxCollider and SphereCollider.
using System;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

        // The nearest Rigidbody on this object or up its parent chain.
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody body = t.GetComponent<Rigidbody>();
                    if (body != null)
                        return body;
                }
                return null;
            }
        }

        internal abstract Vector3 WorldCenter();
        internal abstract float WorldVolume();
        // Closest point of the collider's volume to p (p itself when inside).
        internal abstract Vector3 ClosestPointWorld(Vector3 p, out bool inside);
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center = Vector3.zero;
        [SerializeField] Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        // Oriented world box: the transform's pose with lossyScale applied to center and size.
        internal PhysicsWorld.Obb WorldBox()
        {
            Transform t = transform;
            Vector3 s = t.lossyScale;
            Vector3 h = new Vector3(Math.Abs(m_Size.x * s.x), Math.Abs(m_Size.y * s.y), Math.Abs(m_Size.z * s.z)) * 0.5f;
            return new PhysicsWorld.Obb(t.TransformPoint(m_Center), t.rotation, h);
        }

        internal override Vector3 WorldCenter() { return transform.TransformPoint(m_Center); }
        internal override float WorldVolume() { Vector3 h = WorldBox().h; return 8f * h.x * h.y * h.z; }
        internal override Vector3 ClosestPointWorld(Vector3 p, out bool inside) { return WorldBox().ClosestPoint(p, out inside); }
    }

    public class SphereCollider : Collider
    {
        [SerializeField] Vector3 m_Center = Vector3.zero;
        [SerializeField] float m_Radius = 0.5f;

        public float radius { get { return m_Radius; } set { m_Radius = value; } }

        // The radius scales by the largest absolute component of the lossy scale.
        internal float WorldRadius()
        {
            Vector3 s = transform.lossyScale;
            return m_Radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
        }

        internal override Vector3 WorldCenter() { return transform.TransformPoint(m_Center); }
        internal override float WorldVolume() { float r = WorldRadius(); return 4f / 3f * (float)Math.PI * r * r * r; }

        internal override Vector3 ClosestPointWorld(Vector3 p, out bool inside)
        {
            Vector3 c = WorldCenter(), d = p - c;
            float r = WorldRadius(), dist = d.magnitude;
            inside = dist <= r;
            return inside ? p : c + d * (r / dist);
        }
    }
}
