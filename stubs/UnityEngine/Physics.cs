// Stand-in for the Unity engine's physics (UnityEngine): world-space bounds, trigger and collision messages
// by the engine's rules, rigidbodies moved by their velocity, raycasts. No collision response. Not the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        protected abstract Bounds LocalBounds { get; }
        protected virtual float Grow { get { return 0; } }

        /// <summary>The world-space box around the collider.</summary>
        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBounds;
                Vector3 min = local.min, max = local.max;
                Bounds b = new Bounds(transform.TransformPoint(min), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z)));
                b.extents += new Vector3(Grow, Grow, Grow);
                return b;
            }
        }

        public Rigidbody attachedRigidbody { get { return GetComponent<Rigidbody>(); } }

        internal bool Live { get { return enabled && !destroyed && gameObject.activeInHierarchy; } }

        protected Bounds MeshBounds(Mesh m)
        {
            return m != null ? m.bounds : new Bounds(Vector3.zero, Vector3.one);
        }
    }

    /// <summary>Takes the bounds of the object's mesh when added.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        private bool sized;
        protected override Bounds LocalBounds
        {
            get
            {
                if (!sized)
                {
                    sized = true;
                    MeshFilter f = GetComponent<MeshFilter>();
                    if (f != null && f.sharedMesh != null) { center = f.sharedMesh.bounds.center; size = f.sharedMesh.bounds.size; }
                }
                return new Bounds(center, size);
            }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        protected override Bounds LocalBounds { get { return new Bounds(center, Vector3.one * (radius * 2)); } }
    }

    /// <summary>Takes the filter's mesh when first used; with inflateMesh it grows by skinWidth.</summary>
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        public bool convex;
        public bool inflateMesh;
        public float skinWidth = 0.01f;
        private bool meshTaken;
        protected override Bounds LocalBounds
        {
            get
            {
                if (!meshTaken && sharedMesh == null)
                {
                    meshTaken = true;
                    MeshFilter f = GetComponent<MeshFilter>();
                    if (f != null) sharedMesh = f.sharedMesh;
                }
                return MeshBounds(sharedMesh);
            }
        }
        protected override float Grow { get { return inflateMesh ? skinWidth : 0; } }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1;
        public bool isKinematic;
        public bool useGravity = true;
        public CollisionDetectionMode collisionDetectionMode;

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: velocity += force * (Time.deltaTime / mass); break;
                case ForceMode.Acceleration: velocity += force * Time.deltaTime; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                default: velocity += force; break;
            }
        }
    }

    public class Collision
    {
        public GameObject gameObject;
        public Collider collider;
        public Rigidbody rigidbody;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        private static readonly HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();

        private static List<Collider> LiveColliders()
        {
            List<Collider> list = new List<Collider>();
            foreach (GameObject go in Engine.AllObjects())
                if (go.activeInHierarchy)
                    foreach (Collider c in go.GetComponents<Collider>())
                        if (c.Live) list.Add(c);
            return list;
        }

        /// <summary>Nearest collider along the ray; triggers are hit too.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = new RaycastHit();
            float best = float.MaxValue;
            foreach (Collider c in LiveColliders())
            {
                float d;
                // Tests each collider's world-space box, not its shape, so a ray can hit the
                // corner space around a sphere here where Unity would miss.
                if (c.bounds.IntersectRay(ray, out d) && d < best)
                {
                    best = d;
                    hit.collider = c;
                    hit.distance = d;
                    hit.point = ray.GetPoint(d);
                }
            }
            return hit.collider != null;
        }

        /// <summary>A destroyed or removed collider leaves its pairs without an exit message, as in the engine.</summary>
        internal static void Forget(Component c)
        {
            Collider col = c as Collider;
            if (col != null) touching.RemoveWhere(p => p.Key == col || p.Value == col);
        }

        /// <summary>Moves bodies, then raises enter and exit messages for pairs that began or stopped overlapping.</summary>
        internal static void Step()
        {
            foreach (GameObject go in Engine.AllObjects())
            {
                Rigidbody rb = go.GetComponent<Rigidbody>();
                if (rb == null || rb.isKinematic || !go.activeInHierarchy) continue;
                if (rb.useGravity) rb.velocity += gravity * Time.deltaTime;
                go.transform.position += rb.velocity * Time.deltaTime;
            }

            List<Collider> live = LiveColliders();
            touching.RemoveWhere(p => !p.Key.Live || !p.Value.Live);
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    if (a.gameObject == b.gameObject) continue;
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    bool trigger = (a.isTrigger || b.isTrigger) && (ra != null || rb != null);
                    bool collision = !a.isTrigger && !b.isTrigger && ((ra != null && !ra.isKinematic) || (rb != null && !rb.isKinematic));
                    var pair = new KeyValuePair<Collider, Collider>(a, b);
                    bool was = touching.Contains(pair);
                    bool now = (trigger || collision) && a.bounds.Intersects(b.bounds);
                    if (now == was) continue;
                    if (now) touching.Add(pair); else touching.Remove(pair);
                    if (trigger)
                    {
                        string message = now ? "OnTriggerEnter" : "OnTriggerExit";
                        Send(a.gameObject, message, b);
                        Send(b.gameObject, message, a);
                    }
                    else if (now)
                    {
                        Send(a.gameObject, "OnCollisionEnter", Hit(b));
                        Send(b.gameObject, "OnCollisionEnter", Hit(a));
                    }
                }
            }
        }

        private static Collision Hit(Collider other)
        {
            return new Collision { gameObject = other.gameObject, collider = other, rigidbody = other.attachedRigidbody };
        }

        internal static void Send(GameObject go, string message, object arg)
        {
            if (go.destroyed || !go.activeInHierarchy) return;
            // Disabled scripts get no message here, whereas Unity sends trigger and collision
            // messages to disabled MonoBehaviours too.
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
                if (mb.enabled && !mb.destroyed) Engine.Call(mb, message, arg);
        }
    }
}
