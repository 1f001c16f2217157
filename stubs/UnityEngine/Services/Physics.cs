// Stand-in for Unity's physics (Collider, BoxCollider, MeshCollider, Rigidbody, Collision,
// ContactPoint, RaycastHit, LayerMask, Physics): every collider is a box, rays hit boxes, and each
// fixed step overlapping pairs with a Rigidbody get OnCollisionEnter/Exit or OnTriggerEnter. No solver.
// A pair ends without OnCollisionExit when one side is destroyed, deactivated or disabled.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
        internal virtual Vector3 LocalSize { get { return Vector3.one; } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize { get { return size; } }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    /// <summary>Holds its values; position and rotation are the transform's.</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public RigidbodyConstraints constraints;
        public Vector3 centerOfMass;
        public bool useGravity = true;
        public float drag;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Collider thisCollider { get; internal set; }
        public Collider otherCollider { get; internal set; }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody { get; internal set; }
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public ContactPoint[] contacts { get; internal set; }
        public Vector3 relativeVelocity { get; internal set; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
    }

    public struct LayerMask
    {
        static readonly string[] names = new string[32];
        static LayerMask()
        {
            names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast";
            names[4] = "Water"; names[5] = "UI"; names[8] = "Road";
        }

        public int value;
        public static implicit operator int(LayerMask m) { return m.value; }
        public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }

        public static int NameToLayer(string name) { return Array.IndexOf(names, name); }
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int l = NameToLayer(n);
                if (l >= 0) mask |= 1 << l;
            }
            return mask;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        static readonly bool[,] ignored = new bool[32, 32];
        static readonly Dictionary<(Collider, Collider), bool> touching = new Dictionary<(Collider, Collider), bool>(new PairComparer());

        // Pairs compare by reference, so destroyed colliders stay found until their pair ends.
        class PairComparer : IEqualityComparer<(Collider, Collider)>
        {
            public bool Equals((Collider, Collider) x, (Collider, Collider) y)
            {
                return ReferenceEquals(x.Item1, y.Item1) && ReferenceEquals(x.Item2, y.Item2);
            }
            public int GetHashCode((Collider, Collider) p)
            {
                return RuntimeHelpers.GetHashCode(p.Item1) * 31 + RuntimeHelpers.GetHashCode(p.Item2);
            }
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            ignored[layer1, layer2] = ignore;
            ignored[layer2, layer1] = ignore;
        }

        // A collider's box in the world: centre, rotation and half extents along its own axes.
        struct Box
        {
            public Vector3 center, half;
            public Quaternion rot;
            public Vector3 min, max; // world AABB
        }

        static Box BoxOf(Collider c)
        {
            Transform t = c.transform;
            Vector3 scale = t.lossyScale;
            Box b;
            b.rot = t.rotation;
            b.center = t.position + b.rot * Vector3.Scale(scale, c.LocalCenter);
            Vector3 s = Vector3.Scale(scale, c.LocalSize) * 0.5f;
            b.half = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
            Vector3 ax = b.rot * new Vector3(b.half.x, 0f, 0f), ay = b.rot * new Vector3(0f, b.half.y, 0f), az = b.rot * new Vector3(0f, 0f, b.half.z);
            Vector3 e = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            b.min = b.center - e;
            b.max = b.center + e;
            return b;
        }

        /// <summary>Enabled colliders on active objects in the scene, in hierarchy order.</summary>
        static List<Collider> LiveColliders()
        {
            var list = new List<Collider>();
            foreach (GameObject root in Engine.SceneRoots)
            {
                if (root == null || !root.activeInHierarchy) continue;
                foreach (Collider c in root.GetComponentsInChildren<Collider>())
                    if (c != null && c.enabled && c.gameObject.activeInHierarchy) list.Add(c);
            }
            return list;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            float best = maxDistance;
            foreach (Collider c in LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Box b = BoxOf(c);
                Quaternion inv = Quaternion.Inverse(b.rot);
                Vector3 o = inv * (ray.origin - b.center), d = inv * ray.direction;
                float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
                int axis = -1;
                float sign = 1f;
                bool miss = false;
                for (int i = 0; i < 3 && !miss; i++)
                {
                    if (Math.Abs(d[i]) < 1e-9f)
                    {
                        if (Math.Abs(o[i]) > b.half[i]) miss = true;
                        continue;
                    }
                    float t1 = (-b.half[i] - o[i]) / d[i], t2 = (b.half[i] - o[i]) / d[i];
                    float s = -1f;
                    if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; s = 1f; }
                    if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
                    if (t2 < tmax) tmax = t2;
                    if (tmin > tmax) miss = true;
                }
                // A ray starting inside a box does not hit it, as in Unity.
                if (miss || axis < 0 || tmin < 0f || tmin > best) continue;
                Vector3 n = Vector3.zero;
                n[axis] = sign;
                best = tmin;
                found = true;
                hitInfo = new RaycastHit { point = ray.GetPoint(tmin), normal = b.rot * n, distance = tmin, collider = c };
            }
            return found;
        }

        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit;
            return Raycast(ray, out hit, maxDistance, layerMask);
        }

        /// <summary>One collision pass (called by the frame loop once per fixed step).</summary>
        public static void Simulate()
        {
            List<Collider> all = LiveColliders();
            var boxes = new Box[all.Count];
            var bodies = new Rigidbody[all.Count];
            for (int i = 0; i < all.Count; i++) { boxes[i] = BoxOf(all[i]); bodies[i] = all[i].attachedRigidbody; }

            var now = new HashSet<(Collider, Collider)>(new PairComparer());
            var entered = new List<(int, int)>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    if (bodies[i] == null && bodies[j] == null) continue;
                    if (bodies[i] != null && (object)bodies[i] == (object)bodies[j]) continue;
                    if (ignored[all[i].gameObject.layer, all[j].gameObject.layer]) continue;
                    Box a = boxes[i], b = boxes[j];
                    if (a.max.x < b.min.x || b.max.x < a.min.x || a.max.y < b.min.y || b.max.y < a.min.y || a.max.z < b.min.z || b.max.z < a.min.z) continue;
                    var key = (all[i], all[j]);
                    now.Add(key);
                    if (!touching.ContainsKey(key)) entered.Add((i, j));
                }
            }

            var exited = new List<(Collider, Collider)>();
            foreach (var key in touching.Keys) if (!now.Contains(key)) exited.Add(key);

            foreach (var e in entered)
            {
                Collider a = all[e.Item1], b = all[e.Item2];
                bool trigger = a.isTrigger || b.isTrigger;
                touching[(a, b)] = trigger;
                if (trigger)
                {
                    Send(a, "OnTriggerEnter", b);
                    Send(b, "OnTriggerEnter", a);
                }
                else
                {
                    Box ba = boxes[e.Item1], bb = boxes[e.Item2];
                    Vector3 lo = Vector3.Max(ba.min, bb.min), hi = Vector3.Min(ba.max, bb.max);
                    Vector3 point = (lo + hi) * 0.5f;
                    Send(a, "OnCollisionEnter", MakeCollision(a, b, point));
                    Send(b, "OnCollisionEnter", MakeCollision(b, a, point));
                }
            }
            foreach (var key in exited)
            {
                bool trigger = touching[key];
                touching.Remove(key);
                if (trigger) continue; // OnTriggerExit is not used by the game
                Collider a = key.Item1, b = key.Item2;
                // A pair that ends because one side was destroyed, deactivated or disabled ends silently.
                if (Live(a) && Live(b))
                {
                    Send(a, "OnCollisionExit", MakeCollision(a, b, Vector3.zero));
                    Send(b, "OnCollisionExit", MakeCollision(b, a, Vector3.zero));
                }
            }
        }

        static bool Live(Collider c)
        {
            return c != null && c.enabled && c.gameObject.activeInHierarchy;
        }

        static Collision MakeCollision(Collider self, Collider other, Vector3 point)
        {
            Rigidbody rb = other != null ? other.attachedRigidbody : null;
            Vector3 normal = Vector3.zero;
            if (other != null) normal = (self.transform.position - other.transform.position).normalized;
            return new Collision
            {
                collider = other,
                rigidbody = rb,
                gameObject = rb != null ? rb.gameObject : (other != null ? other.gameObject : null),
                contacts = new[] { new ContactPoint { point = point, normal = normal, thisCollider = self, otherCollider = other } },
                relativeVelocity = (other != null && rb != null ? rb.velocity : Vector3.zero) - (self.attachedRigidbody != null ? self.attachedRigidbody.velocity : Vector3.zero)
            };
        }

        // The message goes to the collider's object and to its Rigidbody's object when that differs.
        static void Send(Collider c, string method, object arg)
        {
            if (c == null || !c.gameObject.activeInHierarchy) return;
            GameObject go = c.gameObject;
            Engine.SendMessageTo(go, method, arg);
            Rigidbody rb = c.attachedRigidbody;
            if (rb != null && rb.gameObject != go && rb.gameObject != null) Engine.SendMessageTo(rb.gameObject, method, arg);
        }
    }
}
