// Stand-in for the Unity engine's physics, kept plain: rigidbodies move by their velocity under
// gravity, box and sphere colliders are tested as axis-aligned boxes, entering a trigger sends
// OnTriggerEnter, touching a solid collider sends OnCollisionEnter and bounces, and raycasts hit
// collider bounds filtered by layer mask.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Behaviour
    {
        public bool isTrigger;
        internal virtual Vector3 Extents { get { return Vector3.zero; } }
        internal virtual Vector3 Center { get { return transform.position; } }
        internal bool Overlaps(Collider other, Vector3 offset)
        {
            Vector3 d = Center + offset - other.Center, e = Extents + other.Extents;
            return System.Math.Abs(d.x) < e.x && System.Math.Abs(d.y) < e.y && System.Math.Abs(d.z) < e.z;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Vector3 Center { get { return transform.TransformPoint(center); } }
        internal override Vector3 Extents
        {
            // The object's rotation is never applied, so a turned box keeps its unturned extents;
            // in Unity the box turns with its object.
            get { Vector3 s = Vector3.Scale(size, transform.lossyScale) / 2; return new Vector3(System.Math.Abs(s.x), System.Math.Abs(s.y), System.Math.Abs(s.z)); }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override Vector3 Center { get { return transform.TransformPoint(center); } }
        internal override Vector3 Extents
        {
            // The radius becomes the half-size of a cube, so objects near its corners count as
            // touching; Unity tests the real sphere.
            get { Vector3 s = transform.lossyScale; float r = radius * System.Math.Max(System.Math.Abs(s.x), System.Math.Max(System.Math.Abs(s.y), System.Math.Abs(s.z))); return new Vector3(r, r, r); }
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        /// <summary>
        /// Step never reads this, so bodies here never turn, unlike Unity, which rotates a body by
        /// its angular velocity.
        /// </summary>
        public Vector3 angularVelocity;
        public bool useGravity = true;
        public bool isKinematic;
        /// <summary>
        /// Unity has no bounciness on Rigidbody; there it belongs to the collider's physics
        /// material.
        /// </summary>
        public float bounciness = 0.5f;
        [System.NonSerialized] internal readonly HashSet<Collider> touching = new HashSet<Collider>();
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
    }

    public class Collision
    {
        public Vector3 relativeVelocity { get; internal set; }
        public Collider collider { get; internal set; }
    }

    public static class LayerMask
    {
        /// <summary>Host side: the layer names, as the project settings define them.</summary>
        public static readonly string[] Names = new string[32];
        public static int GetMask(params string[] layerNames)
        {
            return layerNames.Select(n => System.Array.IndexOf(Names, n)).Where(i => i >= 0).Aggregate(0, (m, i) => m | 1 << i);
        }
    }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);

        static IEnumerable<Collider> Colliders()
        {
            return Object.FindObjectsOfType<Collider>().Where(c => c.on);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            float best = maxDistance;
            foreach (Collider c in Colliders().Where(c => (layerMask & 1 << c.gameObject.layer) != 0))
            {
                Vector3 min = c.Center - c.Extents, max = c.Center + c.Extents;
                // Because near starts at 0, a ray that starts inside a box hits it at distance 0;
                // Unity does not report a collider that contains the ray's origin.
                float near = 0, far = best;
                bool hit = true;
                for (int axis = 0; axis < 3 && hit; axis++)
                {
                    float o = Axis(ray.origin, axis), d = Axis(ray.direction, axis), lo = Axis(min, axis), hi = Axis(max, axis);
                    if (System.Math.Abs(d) < 1e-7f) { hit = o >= lo && o <= hi; continue; }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    near = System.Math.Max(near, System.Math.Min(t1, t2));
                    far = System.Math.Min(far, System.Math.Max(t1, t2));
                    hit = near <= far;
                }
                if (hit && near < best) { best = near; hitInfo = new RaycastHit { collider = c }; }
            }
            return hitInfo.collider != null;
        }

        static float Axis(Vector3 v, int axis) { return axis == 0 ? v.x : axis == 1 ? v.y : v.z; }

        static void SetAxis(ref Vector3 v, int axis, float value)
        {
            if (axis == 0) v.x = value; else if (axis == 1) v.y = value; else v.z = value;
        }

        internal static void Step(float dt)
        {
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>().Where(b => b.gameObject.activeInHierarchy && !b.isKinematic).ToList())
            {
                if (body.useGravity) body.velocity += gravity * dt;
                Vector3 move = body.velocity * dt;
                body.transform.position += move;
                Collider own = body.collider;
                if (own == null || !own.on) continue;
                var now = new HashSet<Collider>(Colliders().Where(c => c.gameObject != body.gameObject && own.Overlaps(c, Vector3.zero)));
                foreach (Collider other in now.ToList())
                {
                    bool entered = !body.touching.Contains(other);
                    if (other.isTrigger || own.isTrigger)
                    {
                        if (!entered) continue;
                        body.gameObject.SendMessage("OnTriggerEnter", other, SendMessageOptions.DontRequireReceiver);
                        other.gameObject.SendMessage("OnTriggerEnter", own, SendMessageOptions.DontRequireReceiver);
                        continue;
                    }
                    Vector3 relative = body.velocity - (other.rigidbody ? other.rigidbody.velocity : Vector3.zero);
                    if (entered)
                        body.gameObject.SendMessage("OnCollisionEnter", new Collision { relativeVelocity = relative, collider = other }, SendMessageOptions.DontRequireReceiver);
                    // Back out of the solid along the axes on which the bodies met and bounce there;
                    // along the others the body slides on, slowed a little.
                    body.transform.position -= move;
                    Vector3 v = body.velocity, kept = Vector3.zero;
                    for (int axis = 0; axis < 3; axis++)
                    {
                        Vector3 alone = Vector3.zero;
                        SetAxis(ref alone, axis, Axis(move, axis));
                        bool metHere = own.Overlaps(other, alone);
                        if (!metHere) kept += alone;
                        SetAxis(ref v, axis, Axis(v, axis) * (metHere ? -body.bounciness : 0.98f));
                    }
                    body.transform.position += kept;
                    body.velocity = v;
                    move = kept;
                }
                // Only enter messages are sent here: no OnTriggerExit, OnTriggerStay,
                // OnCollisionExit or OnCollisionStay, which Unity sends.
                body.touching.Clear();
                body.touching.UnionWith(now);
            }
        }
    }
}
