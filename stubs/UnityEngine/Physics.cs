// Stand-in for the Unity engine's physics: box and capsule colliders taken as boxes in world space
// (their rotation is not applied), trigger messages, raycasts, rigidbodies as data, and the
// character joint's pull. Only the members the project calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Vector3 center;

        internal abstract Vector3 Extents { get; }
        internal Vector3 WorldCenter { get { return transform.position + transform.rotation * center; } }
        internal bool Live { get { return !destroyed && enabled && gameObject.activeInHierarchy; } }

        /// <summary>The collider's own rigidbody, or the nearest one up its parents.</summary>
        public Rigidbody attachedRigidbody
        {
            get {
                for (Transform t = transform; t != null; t = t.parent) {
                    Rigidbody body = t.GetComponent<Rigidbody>();
                    if (body != null) return body;
                }
                return null;
            }
        }

        internal bool Overlaps(Collider other)
        {
            Vector3 d = WorldCenter - other.WorldCenter, a = Extents, b = other.Extents;
            return Math.Abs(d.x) <= a.x + b.x && Math.Abs(d.y) <= a.y + b.y && Math.Abs(d.z) <= a.z + b.z;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        internal override Vector3 Extents { get { return size * 0.5f; } }
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f;
        public float height = 2;
        /// <summary>The capsule's axis: 0 x, 1 y, 2 z.</summary>
        public int direction = 1;

        internal override Vector3 Extents
        {
            get {
                float half = Math.Max(radius, height * 0.5f);
                return new Vector3(direction == 0 ? half : radius, direction == 1 ? half : radius, direction == 2 ? half : radius);
            }
        }
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePosition = 14,
        FreezeRotation = 112
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool isKinematic;
        public RigidbodyConstraints constraints;
    }

    /// <summary>
    /// While it has a connected body, each physics step pulls that body's top object to the joint; a
    /// kinematic body is not moved.
    /// </summary>
    public class CharacterJoint : Component
    {
        public Rigidbody connectedBody;
        public Vector3 connectedAnchor;
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
        public Vector3 point;
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        static HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();

        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(ray.origin, ray.direction, out hit, maxDistance, layerMask);
        }

        /// <summary>
        /// The nearest collider that the ray enters within the distance, on a layer of the mask.
        /// Triggers are not hit, nor is a collider the ray starts inside.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = new RaycastHit();
            Vector3 dir = direction.normalized;
            float nearest = maxDistance;
            foreach (Collider c in Colliders()) {
                if (c.isTrigger || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float enter = Enter(origin, dir, c.WorldCenter - c.Extents, c.WorldCenter + c.Extents);
                if (enter > 0 && enter <= nearest) {
                    nearest = enter;
                    hit = new RaycastHit { collider = c, distance = enter, point = origin + dir * enter };
                }
            }
            return hit.collider != null;
        }

        /// <summary>Distance along the ray to where it enters the box; 0 or less when it misses or starts inside.</summary>
        static float Enter(Vector3 o, Vector3 d, Vector3 min, Vector3 max)
        {
            float near = float.MinValue, far = float.MaxValue;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mins = { min.x, min.y, min.z }, maxs = { max.x, max.y, max.z };
            for (int i = 0; i < 3; i++) {
                if (Math.Abs(ds[i]) < 1e-8f) {
                    if (os[i] < mins[i] || os[i] > maxs[i]) return -1;
                    continue;
                }
                float t1 = (mins[i] - os[i]) / ds[i], t2 = (maxs[i] - os[i]) / ds[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far ? near : -1;
        }

        static List<Collider> Colliders()
        {
            List<Collider> found = new List<Collider>();
            foreach (GameObject o in Engine.objects)
                foreach (Component c in o.components)
                    if (c is Collider && ((Collider)c).Live) found.Add((Collider)c);
            return found;
        }

        /// <summary>
        /// One physics step: joints pull their bodies, then overlapping pairs where one collider is a
        /// trigger and one has a rigidbody (not the same one) send OnTriggerEnter, and pairs that no
        /// longer overlap send OnTriggerExit, to the scripts of each collider's own object.
        /// </summary>
        internal static void Step()
        {
            foreach (GameObject o in Engine.objects.ToArray()) {
                CharacterJoint joint = o.GetComponent<CharacterJoint>();
                if (joint != null && o.activeInHierarchy && joint.connectedBody != null && !joint.connectedBody.isKinematic) {
                    Transform body = joint.connectedBody.transform;
                    body.root.position += joint.transform.position - (body.position + body.rotation * joint.connectedAnchor);
                }
            }
            List<Collider> all = Colliders();
            HashSet<Tuple<Collider, Collider>> now = new HashSet<Tuple<Collider, Collider>>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++) {
                    Collider a = all[i], b = all[j];
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if ((a.isTrigger || b.isTrigger) && (ra != null || rb != null) && ra != rb && a.Overlaps(b))
                        now.Add(Tuple.Create(a, b));
                }
            foreach (Tuple<Collider, Collider> pair in now)
                if (!touching.Contains(pair)) Tell(pair, "OnTriggerEnter");
            foreach (Tuple<Collider, Collider> pair in touching)
                if (!now.Contains(pair) && pair.Item1.Live && pair.Item2.Live) Tell(pair, "OnTriggerExit");
            touching = now;
        }

        static void Tell(Tuple<Collider, Collider> pair, string message)
        {
            foreach (Component c in pair.Item1.gameObject.components.ToArray())
                if (c is MonoBehaviour && pair.Item2.Live) Engine.Send(c, message, pair.Item2);
            foreach (Component c in pair.Item2.gameObject.components.ToArray())
                if (c is MonoBehaviour && pair.Item1.Live) Engine.Send(c, message, pair.Item1);
        }
    }
}
