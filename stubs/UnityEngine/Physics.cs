// Stand-in for Unity's 3D physics: colliders and rigidbodies hold their values. Rays and sphere overlaps are tested
// against the sphere/box/capsule/mesh-bounds colliders of active objects; a rigidbody integrates its forces and
// velocity in the fixed step. No contacts are solved and no collision messages are sent; a rigidbody's collider that
// comes to meet a trigger collider (their bounds overlap) sends OnTriggerEnter to both objects, once until they part.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        internal virtual bool Raycast(Ray ray, float max, out float distance)
        {
            bool hit = bounds.IntersectRay(ray, out distance);
            return hit && distance <= max;
        }
        internal virtual float Distance(Vector3 p) => Mathf.Sqrt(bounds.SqrDistance(p));
        public Vector3 ClosestPoint(Vector3 p) => bounds.ClosestPoint(p);
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            if (!Raycast(ray, maxDistance, out float d)) return false;
            // The normal is always the reverse of the ray direction in this stub, unlike Unity,
            // which gives the surface normal of the collider at the hit point.
            hitInfo = new RaycastHit { m_Collider = this, point = ray.GetPoint(d), distance = d, normal = -ray.direction };
            return true;
        }
        static Bounds WorldBounds(Transform t, Vector3 center, Vector3 size)
        {
            var b = new Bounds(t.TransformPoint(center), Vector3.zero);
            for (int i = 0; i < 8; i++)
                b.Encapsulate(t.TransformPoint(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
            return b;
        }
        internal Bounds BoxBounds(Vector3 center, Vector3 size) => WorldBounds(transform, center, size);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds => BoxBounds(center, size);
        internal override bool Raycast(Ray ray, float max, out float distance)
        {
            // in the box's own space
            var o = transform.InverseTransformPoint(ray.origin);
            var d = transform.InverseTransformDirection(ray.direction);
            var s = transform.lossyScale;
            d = new Vector3(s.x != 0 ? d.x / s.x : 0, s.y != 0 ? d.y / s.y : 0, s.z != 0 ? d.z / s.z : 0);
            float len = d.magnitude;
            distance = 0f;
            if (len == 0f) return false;
            if (!new Bounds(center, size).IntersectRay(new Ray(o, d), out float t)) return false;
            distance = t / len;
            return distance <= max;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        float WorldRadius { get { var s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); } }
        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.one * WorldRadius * 2f);
        internal override bool Raycast(Ray ray, float max, out float distance)
        {
            var c = transform.TransformPoint(center); float r = WorldRadius;
            var oc = ray.origin - c;
            float b = Vector3.Dot(oc, ray.direction), q = oc.sqrMagnitude - r * r;
            distance = 0f;
            // A ray that starts inside the sphere counts as a hit at distance 0 here, unlike
            // Unity, where a raycast does not detect a collider it starts inside.
            if (q <= 0f) return true;
            float disc = b * b - q;
            if (disc < 0f || b > 0f) return false;
            distance = -b - Mathf.Sqrt(disc);
            return distance <= max;
        }
        internal override float Distance(Vector3 p) => Mathf.Max(0f, Vector3.Distance(p, transform.TransformPoint(center)) - WorldRadius);
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
        public override Bounds bounds
        {
            // Rays and overlaps test only this box around the capsule, so the rounded ends count
            // as solid corners; Unity tests the real capsule shape.
            get { var s = Vector3.one * radius * 2f; s[direction] = Mathf.Max(height, radius * 2f); return BoxBounds(center, s); }
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>
        /// The collider is only the box of the mesh's bounds, unlike Unity, which tests the mesh's
        /// triangles.
        /// </summary>
        public override Bounds bounds => sharedMesh == null ? base.bounds : BoxBounds(sharedMesh.bounds.center, sharedMesh.bounds.size);
    }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider => m_Collider;
        public Transform transform => m_Collider != null ? m_Collider.transform : null;
        public Rigidbody rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
    }

    public class Rigidbody : Component
    {
        internal static readonly List<Rigidbody> all = new List<Rigidbody>();
        Vector3 force, torque;
        public Rigidbody() { all.Add(this); }

        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public Vector3 centerOfMass { get; set; }
        public Vector3 inertiaTensor { get; set; } = Vector3.one;
        /// <summary>
        /// This value is only stored and changes nothing in the step, unlike Unity, which smooths
        /// the rendered transform between physics steps.
        /// </summary>
        public RigidbodyInterpolation interpolation { get; set; }

        public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: force += f / mass; break;
                case ForceMode.Acceleration: force += f; break;
                case ForceMode.Impulse: velocity += f / mass; break;
                case ForceMode.VelocityChange: velocity += f; break;
            }
        }
        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddForce(new Vector3(x, y, z), mode);
        public void AddForceAtPosition(Vector3 f, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(f, mode);
            AddTorque(Vector3.Cross(position - transform.TransformPoint(centerOfMass), f), mode);
        }
        public void AddTorque(Vector3 t, ForceMode mode = ForceMode.Force)
        {
            // Torque is divided by mass here, unlike Unity, which uses the inertia tensor and its
            // rotation, so spin rates differ whenever the tensor is not one.
            if (mode == ForceMode.Impulse || mode == ForceMode.VelocityChange) angularVelocity += mode == ForceMode.Impulse ? t / mass : t;
            else torque += mode == ForceMode.Force ? t / mass : t;
        }

        internal void Step(float dt)
        {
            var cf = GetComponent<ConstantForce>();
            if (cf != null && cf.enabled) AddForce(cf.force);
            velocity = (velocity + (force + (useGravity ? Physics.gravity : Vector3.zero)) * dt) * Mathf.Clamp01(1f - drag * dt);
            transform.position += velocity * dt;
            var w = (angularVelocity + torque * dt) * Mathf.Clamp01(1f - angularDrag * dt);
            angularVelocity = w;
            if (w.sqrMagnitude > 0f) transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * transform.rotation;
            force = torque = Vector3.zero;
        }
    }

    [RequireComponent(typeof(Rigidbody))]
    public class ConstantForce : Behaviour
    {
        public Vector3 force { get; set; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        internal static void Simulate(float dt)
        {
            foreach (var rb in Rigidbody.all.ToArray())
            {
                if (rb.destroyed) { Rigidbody.all.Remove(rb); continue; }
                if (rb.gameObject != null && rb.gameObject.activeInHierarchy) rb.Step(dt);
            }
            Triggers();
        }

        // The pairs (a rigidbody's collider, a trigger collider) that overlapped after the last step.
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static void Triggers()
        {
            var now = new HashSet<(Collider, Collider)>();
            var bodies = Rigidbody.all.Where(rb => !rb.destroyed && rb.gameObject.activeInHierarchy)
                .SelectMany(rb => rb.GetComponentsInChildren<Collider>().Where(c => c.enabled && c.attachedRigidbody == rb)).ToArray();
            if (bodies.Length > 0)
                foreach (var trigger in Colliders(~0).Where(c => c.isTrigger).ToArray())
                    foreach (var body in bodies)
                    {
                        if (body == trigger || body.attachedRigidbody == trigger.attachedRigidbody || !body.bounds.Intersects(trigger.bounds)) continue;
                        now.Add((body, trigger));
                        if (touching.Contains((body, trigger))) continue;
                        // Only the enter message is sent in this stub; Unity also sends
                        // OnTriggerStay while the colliders overlap and OnTriggerExit when they
                        // part.
                        trigger.gameObject.SendMessage("OnTriggerEnter", body, SendMessageOptions.DontRequireReceiver);
                        body.attachedRigidbody.gameObject.SendMessage("OnTriggerEnter", trigger, SendMessageOptions.DontRequireReceiver);
                    }
            touching = now;
        }

        static IEnumerable<Collider> Colliders(int mask)
            => World.objects.Where(o => (mask & (1 << o.layer)) != 0 && o.activeInHierarchy)
                .SelectMany(o => o.components.OfType<Collider>()).Where(c => c.enabled);

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit>();
            foreach (var c in Colliders(layerMask))
                if (c.Raycast(ray, maxDistance, out float d))
                    hits.Add(new RaycastHit { m_Collider = c, distance = d, point = ray.GetPoint(d), normal = -ray.direction });
            // Hits come back sorted nearest first in this stub, unlike Unity, whose RaycastAll
            // gives them in no guaranteed order.
            return hits.OrderBy(h => h.distance).ToArray();
        }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
            => RaycastAll(new Ray(origin, direction), maxDistance, layerMask);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var all = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = all.FirstOrDefault();
            return all.Length > 0;
        }
        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Raycast(ray, out _, maxDistance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
            => Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
            => Raycast(new Ray(origin, direction), out _, maxDistance, layerMask);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1)
            => Colliders(layerMask).Where(c => c.Distance(position) <= radius).ToArray();
    }
}
