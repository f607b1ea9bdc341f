// Stand-in for the game engine (no engine runs here): Physics, gravity, the layer collision matrix and OverlapBox.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        static bool[,] ignoredLayers = new bool[32, 32];

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31)
            {
                Debug.LogError("layer numbers must be between 0 and 31");
                return;
            }
            ignoredLayers[layer1, layer2] = ignore;
            ignoredLayers[layer2, layer1] = ignore;
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            return layer1 >= 0 && layer1 <= 31 && layer2 >= 0 && layer2 <= 31 && ignoredLayers[layer1, layer2];
        }

        // The enabled non-trigger colliders on live objects, in layerMask, that meet the oriented box.
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = DefaultRaycastLayers)
        {
            var query = new PhysicsWorld.Obb(center, orientation,
                new Vector3(Math.Abs(halfExtents.x), Math.Abs(halfExtents.y), Math.Abs(halfExtents.z)));
            var hits = new List<Collider>();
            foreach (Collider c in new List<Collider>(Engine.LiveComponents<Collider>()))
            {
                int layer = c.gameObject.layer;
                // Triggers are always skipped here, while Unity's OverlapBox also returns trigger
                // colliders by default and takes a QueryTriggerInteraction argument to choose.
                if (!c.enabled || c.isTrigger || layer < 0 || layer > 31 || (layerMask & (1 << layer)) == 0)
                    continue;
                if (c is BoxCollider box ? query.Overlaps(box.WorldBox()) : SphereMeets(query, (SphereCollider)c))
                    hits.Add(c);
            }
            return hits.ToArray();
        }

        static bool SphereMeets(PhysicsWorld.Obb box, SphereCollider sphere)
        {
            Vector3 c = sphere.WorldCenter();
            float r = sphere.WorldRadius();
            bool inside;
            Vector3 p = box.ClosestPoint(c, out inside);
            return inside || (p - c).sqrMagnitude <= r * r;
        }
    }
}
