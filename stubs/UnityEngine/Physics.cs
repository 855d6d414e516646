// Stand-in for Unity: box colliders, rays and overlaps, and plain rigid-body motion slowed by drag (no gravity, no collision response).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, Acceleration = 5 }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider.transform;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (t.GetComponent<Rigidbody>() is Rigidbody body) return body;
                return null;
            }
        }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal Vector3 worldCenter => transform.TransformPoint(center);
        /// <summary>
        /// The size is not multiplied by the transform's scale, so scaled objects keep unscaled
        /// bounds, casts and overlaps, whereas Unity scales box colliders with the transform.
        /// </summary>
        public override Bounds bounds => Physics.WorldBounds(worldCenter, size / 2, transform.rotation);
    }

    public class FixedJoint : Component
    {
        public Rigidbody connectedBody;
    }

    public class Rigidbody : Component
    {
        public float mass = 1, drag, angularDrag;
        public bool isKinematic;
        public Vector3 velocity, angularVelocity, centerOfMass;
        public Vector3 position { get => transform.position; set => transform.position = value; }

        // A child body moves with its parent: only a free body takes forces.
        bool free => !isKinematic && (transform.parent == null || transform.parent.GetComponentInParent<Rigidbody>() == null);

        static Vector3 Change(Vector3 f, ForceMode mode, float mass) =>
            mode == ForceMode.Force ? f / mass * Time.fixedDeltaTime :
            mode == ForceMode.Acceleration ? f * Time.fixedDeltaTime :
            f / mass;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (free) velocity += Change(force, mode, mass);
        }
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            // Torque is divided by mass here, whereas Unity divides it by the body's inertia
            // tensor, so turning rates differ from Unity's.
            if (free) angularVelocity += Change(torque, mode, mass);
        }
        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) => AddForce(transform.rotation * force, mode);
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => AddTorque(transform.rotation * torque, mode);

        // Falls off linearly to the radius; the upwards modifier lowers the apparent centre.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0, ForceMode mode = ForceMode.Force)
        {
            float distance = Vector3.Distance(position, explosionPosition);
            if (distance > explosionRadius) return;
            Vector3 dir = (position - explosionPosition + Vector3.up * upwardsModifier).normalized;
            AddForce(dir * explosionForce * (1 - distance / explosionRadius), mode);
        }

        internal void Step(float dt)
        {
            if (!free) return;
            velocity *= Math.Max(0, 1 - drag * dt);
            angularVelocity *= Math.Max(0, 1 - angularDrag * dt);
            transform.position += velocity * dt;
            if (angularVelocity.sqrMagnitude > 0)
                transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * dt / Mathf.Deg2Rad, angularVelocity) * transform.rotation;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = ~0;
        const float Epsilon = 1e-4f;

        static IEnumerable<BoxCollider> Colliders(int layerMask) => EngineLoop.objects
            .Where(g => (layerMask & (1 << g.layer)) != 0 && g.activeInHierarchy)
            .SelectMany(g => g.components.OfType<BoxCollider>()).Where(c => c.enabled).ToArray();

        internal static Bounds WorldBounds(Vector3 center, Vector3 half, Quaternion rotation)
        {
            Vector3 r = rotation * Vector3.right, u = rotation * Vector3.up, f = rotation * Vector3.forward;
            Vector3 extents = new Vector3(
                Math.Abs(r.x) * half.x + Math.Abs(u.x) * half.y + Math.Abs(f.x) * half.z,
                Math.Abs(r.y) * half.x + Math.Abs(u.y) * half.y + Math.Abs(f.y) * half.z,
                Math.Abs(r.z) * half.x + Math.Abs(u.z) * half.y + Math.Abs(f.z) * half.z);
            return new Bounds(center, extents * 2);
        }

        // A ray from inside a box, or leaving it at its origin, does not hit it; one entering at its origin hits at 0.
        static bool Cast(BoxCollider box, Vector3 origin, Vector3 direction, out float distance)
        {
            distance = 0;
            Quaternion inverse = Quaternion.Inverse(box.transform.rotation);
            Vector3 o = inverse * (origin - box.worldCenter), d = inverse * direction, half = box.size / 2;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-7f)
                {
                    if (Math.Abs(o[i]) > half[i] + Epsilon) return false;
                    continue;
                }
                float a = (-half[i] - o[i]) / d[i], b = (half[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(a, b));
                far = Math.Min(far, Math.Max(a, b));
            }
            if (far < near || far <= Epsilon || near < -Epsilon) return false;
            distance = Math.Max(near, 0);
            return true;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            direction = direction.normalized;
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (BoxCollider box in Colliders(layerMask))
                if (Cast(box, origin, direction, out float distance) && distance <= maxDistance)
                    hits.Add(new RaycastHit { collider = box, distance = distance, point = origin + direction * distance });
            return hits.ToArray();
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit[] hits = RaycastAll(origin, direction, maxDistance, layerMask);
            hitInfo = hits.OrderBy(h => h.distance).FirstOrDefault();
            return hits.Length > 0;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(origin, direction, out RaycastHit _, maxDistance, layerMask);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);

        // Separating axis test; boxes that only touch do not overlap.
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = AllLayers)
        {
            Vector3[] a = { orientation * Vector3.right, orientation * Vector3.up, orientation * Vector3.forward };
            return Colliders(layerMask).Where(box =>
            {
                Quaternion q = box.transform.rotation;
                Vector3[] b = { q * Vector3.right, q * Vector3.up, q * Vector3.forward };
                Vector3 hb = box.size / 2, t = box.worldCenter - center;
                List<Vector3> axes = new List<Vector3>(a.Concat(b));
                foreach (Vector3 x in a)
                    foreach (Vector3 y in b)
                        axes.Add(Vector3.Cross(x, y));
                return axes.Where(l => l.sqrMagnitude > 1e-6f).Select(l => l.normalized).All(l =>
                {
                    float ra = 0, rb = 0;
                    for (int i = 0; i < 3; i++)
                    {
                        ra += Math.Abs(Vector3.Dot(a[i] * halfExtents[i], l));
                        rb += Math.Abs(Vector3.Dot(b[i] * hb[i], l));
                    }
                    return Math.Abs(Vector3.Dot(t, l)) < ra + rb - Epsilon;
                });
            }).ToArray<Collider>();
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers) =>
            Colliders(layerMask).Where(box =>
            {
                Vector3 local = Quaternion.Inverse(box.transform.rotation) * (position - box.worldCenter), half = box.size / 2;
                Vector3 nearest = new Vector3(Mathf.Clamp(local.x, -half.x, half.x), Mathf.Clamp(local.y, -half.y, half.y), Mathf.Clamp(local.z, -half.z, half.z));
                return (local - nearest).magnitude <= radius;
            }).ToArray<Collider>();
    }
}
