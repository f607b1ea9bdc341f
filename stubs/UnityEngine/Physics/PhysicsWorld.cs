// Stand-in for the game engine (no engine runs here): the physics step (bodies, sphere-against-box contacts, collision and trigger messages).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class PhysicsWorld
    {
        // A sphere this close to a box still touches it, so a resting ball stays in contact.
        const float ContactTolerance = 0.001f;

        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>(new PairComparer());

        // Called by the frame loop after each FixedUpdate pass.
        internal static void Step(float dt)
        {
            foreach (Rigidbody body in new List<Rigidbody>(Engine.LiveComponents<Rigidbody>()))
                body.Integrate(dt);

            var boxes = new List<BoxCollider>(Engine.LiveComponents<BoxCollider>());
            var now = new HashSet<(Collider, Collider)>(new PairComparer());
            var entered = new List<(SphereCollider sphere, BoxCollider box)>();
            // Only a dynamic sphere against a box makes contact here, while Unity also detects
            // box-box, sphere-sphere and other collider pairs.
            foreach (SphereCollider sphere in new List<SphereCollider>(Engine.LiveComponents<SphereCollider>()))
            {
                Rigidbody body = sphere.attachedRigidbody;
                if (!sphere.enabled || body == null || body.isKinematic)
                    continue;
                foreach (BoxCollider box in boxes)
                {
                    Rigidbody boxBody = box.attachedRigidbody;
                    if (!box.enabled || ReferenceEquals(boxBody, body)
                        || Physics.GetIgnoreLayerCollision(sphere.gameObject.layer, box.gameObject.layer))
                        continue;
                    Vector3 c = sphere.WorldCenter();
                    float r = sphere.WorldRadius();
                    Obb obb = box.WorldBox();
                    bool inside;
                    Vector3 p = obb.ClosestPoint(c, out inside);
                    float dist = (c - p).magnitude;
                    if (!inside && dist > r + ContactTolerance)
                        continue;
                    var pair = ((Collider)sphere, (Collider)box);
                    now.Add(pair);
                    if (!touching.Contains(pair))
                        entered.Add((sphere, box));
                    if (sphere.isTrigger || box.isTrigger || (!inside && dist >= r))
                        continue;
                    Vector3 normal, push;
                    if (inside)
                        push = obb.LeastPenetration(c, r, out normal);
                    else
                    {
                        normal = (c - p) / dist;
                        push = normal * (r - dist);
                    }
                    // Only along the axes the body's constraints leave free.
                    body.transform.position += body.Free(push);
                    Vector3 v = body.velocity;
                    // Only the velocity component into the face is removed, so there is no
                    // friction or bounce, while Unity applies friction and bounciness from the
                    // colliders' physic materials.
                    body.velocity = body.Free(v - Math.Min(0f, Vector3.Dot(v, normal)) * normal);
                }
            }
            touching = now;

            // Only enter messages are sent: unlike Unity, there is no OnCollisionStay,
            // OnCollisionExit, OnTriggerStay or OnTriggerExit, though the pair set still tracks
            // ongoing contact.
            foreach (var e in entered)
            {
                bool trigger = e.sphere.isTrigger || e.box.isTrigger;
                Send(e.box, e.sphere, trigger);
                Send(e.sphere, e.box, trigger);
            }
        }

        // The message goes to the collider's object and, if different, to its body's object.
        static void Send(Collider self, Collider other, bool trigger)
        {
            if (self == null || other == null)
                return;
            string method = trigger ? "OnTriggerEnter" : "OnCollisionEnter";
            object arg = trigger ? (object)other : new Collision(other);
            GameObject own = self.gameObject;
            Rigidbody body = self.attachedRigidbody;
            if (own.activeInHierarchy)
                Engine.SendMessage(own, method, arg);
            if (body != null && !ReferenceEquals(body.gameObject, own) && body.gameObject.activeInHierarchy)
                Engine.SendMessage(body.gameObject, method, arg);
        }

        sealed class PairComparer : IEqualityComparer<(Collider, Collider)>
        {
            public bool Equals((Collider, Collider) a, (Collider, Collider) b)
            {
                return ReferenceEquals(a.Item1, b.Item1) && ReferenceEquals(a.Item2, b.Item2);
            }

            public int GetHashCode((Collider, Collider) p)
            {
                return RuntimeHelpers.GetHashCode(p.Item1) * 31 + RuntimeHelpers.GetHashCode(p.Item2);
            }
        }

        // An oriented box: centre, rotation, half extents.
        internal struct Obb
        {
            public Vector3 c, h;
            public Quaternion q;

            public Obb(Vector3 center, Quaternion rotation, Vector3 halfExtents) { c = center; q = rotation; h = halfExtents; }

            Vector3 Axis(int i) { return q * (i == 0 ? Vector3.right : i == 1 ? Vector3.up : Vector3.forward); }
            float Half(int i) { return i == 0 ? h.x : i == 1 ? h.y : h.z; }

            public Vector3 ClosestPoint(Vector3 p, out bool inside)
            {
                Vector3 l = Quaternion.Inverse(q) * (p - c);
                Vector3 k = new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z));
                inside = k.x == l.x && k.y == l.y && k.z == l.z;
                return inside ? p : c + q * k;
            }

            // For a centre inside the box: the move that puts a sphere of radius r just outside the
            // nearest face, and that face's normal.
            public Vector3 LeastPenetration(Vector3 p, float r, out Vector3 normal)
            {
                Vector3 l = Quaternion.Inverse(q) * (p - c);
                float[] local = { l.x, l.y, l.z };
                int axis = 0;
                float least = float.MaxValue;
                for (int i = 0; i < 3; i++)
                {
                    float pen = Half(i) - Math.Abs(local[i]);
                    if (pen < least) { least = pen; axis = i; }
                }
                normal = Axis(axis) * (local[axis] >= 0f ? 1f : -1f);
                return normal * (least + r);
            }

            // Separating axis test: the three face axes of each box and their nine cross products.
            public bool Overlaps(Obb o)
            {
                var axes = new List<Vector3>(15);
                for (int i = 0; i < 3; i++) { axes.Add(Axis(i)); axes.Add(o.Axis(i)); }
                for (int i = 0; i < 3; i++)
                    for (int j = 0; j < 3; j++)
                        axes.Add(Vector3.Cross(Axis(i), o.Axis(j)));
                Vector3 d = o.c - c;
                foreach (Vector3 axis in axes)
                {
                    if (axis.sqrMagnitude < 1e-8f)
                        continue;
                    if (Math.Abs(Vector3.Dot(d, axis)) > Radius(axis) + o.Radius(axis) + 1e-6f)
                        return false;
                }
                return true;
            }

            float Radius(Vector3 axis)
            {
                float r = 0f;
                for (int i = 0; i < 3; i++)
                    r += Half(i) * Math.Abs(Vector3.Dot(Axis(i), axis));
                return r;
            }
        }
    }
}
