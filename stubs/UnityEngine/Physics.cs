// Stand-in for Unity's physics: colliders as axis-aligned boxes, ray, capsule and sphere queries,
// plain rigidbodies and trigger messages. No physics engine behind it.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class PhysicMaterial : Object { }

    public enum ForceMode { Impulse }

    public enum CollisionDetectionMode { ContinuousSpeculative }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Transform transform => collider.transform;
    }

    public class Collider : Component
    {
        public bool isTrigger;
        public bool enabled = true;
        public PhysicMaterial material;

        /// <summary>The collider's boxes in its own space.</summary>
        internal virtual IEnumerable<Bounds> LocalBoxes() => Enumerable.Empty<Bounds>();

        internal IEnumerable<Bounds> WorldBoxes(Vector3 offset = default)
        {
            var m = transform.localToWorldMatrix;
            foreach (var box in LocalBoxes())
            {
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
                for (int i = 0; i < 8; i++)
                {
                    var corner = box.center + Vector3.Scale(box.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                    var p = m.MultiplyPoint(corner) + offset;
                    min = Vector3.Min(min, p);
                    max = Vector3.Max(max, p);
                }
                yield return Bounds.FromMinMax(min, max);
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override IEnumerable<Bounds> LocalBoxes()
        {
            yield return new Bounds(center, size);
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;

        internal override IEnumerable<Bounds> LocalBoxes()
        {
            // The capsule's box always stands along local y, because this stub has no direction
            // setting like Unity's CapsuleCollider.
            yield return new Bounds(center, new Vector3(radius * 2, Mathf.Max(height, radius * 2), radius * 2));
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        internal override IEnumerable<Bounds> LocalBoxes()
        {
            if (sharedMesh == null) return Enumerable.Empty<Bounds>();
            return sharedMesh.Parts.Count > 0 ? sharedMesh.Parts : new List<Bounds> { sharedMesh.bounds };
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1f;
        public bool isKinematic;
        public bool useGravity = true;
        public Vector3 centerOfMass;
        public Vector3 worldCenterOfMass => transform.localToWorldMatrix.MultiplyPoint(centerOfMass);
        public CollisionDetectionMode collisionDetectionMode;

        /// <summary>An impulse changes the velocity by force / mass; no turning.</summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode) => velocity += force / mass;

        public void Sleep() => velocity = Vector3.zero;
    }

    public static class Physics
    {
        private const float Gravity = -9.81f;
        private const float Margin = 1e-3f;
        private static readonly HashSet<(Collider, Collider)> _touching = new HashSet<(Collider, Collider)>();

        private static List<Collider> Colliders() => Engine.LiveComponents<Collider>().Where(c => c.enabled).ToList();

        /// <summary>
        /// Entry distance of a ray into a box; null when missed, when it starts inside, or when it runs
        /// along a face (as a ray along a mesh's surface hits no triangle).
        /// </summary>
        private static float? Enter(Vector3 origin, Vector3 direction, Bounds box)
        {
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float o = origin[i], d = direction[i], lo = box.min[i], hi = box.max[i];
                if (System.Math.Abs(d) < 1e-8f)
                {
                    if (o <= lo || o >= hi) return null;
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                tMin = Mathf.Max(tMin, Mathf.Min(t1, t2));
                tMax = Mathf.Min(tMax, Mathf.Max(t1, t2));
            }
            if (tMax < tMin || tMin < 0) return null;
            return tMin;
        }

        private static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, Vector3 halfExtents)
        {
            direction = direction.normalized;
            var hits = new List<RaycastHit>();
            foreach (var collider in Colliders())
            {
                float? best = null;
                foreach (var box in collider.WorldBoxes())
                {
                    var grown = new Bounds(box.center, box.size + halfExtents * 2);
                    var t = Enter(origin, direction, grown);
                    if (t.HasValue && t.Value <= maxDistance && (!best.HasValue || t.Value < best.Value)) best = t;
                }
                if (best.HasValue)
                {
                    hits.Add(new RaycastHit { collider = collider, distance = best.Value, point = origin + direction * best.Value });
                }
            }
            return hits.OrderBy(h => h.distance).ToList();
        }

        public static bool Raycast(Ray ray, out RaycastHit hit) => Raycast(ray.origin, ray.direction, out hit, Mathf.Infinity);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance)
        {
            var hits = Cast(origin, direction, maxDistance, Vector3.zero);
            hit = hits.FirstOrDefault();
            return hits.Count > 0;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance) => Cast(origin, direction, maxDistance, Vector3.zero).ToArray();

        /// <summary>The capsule is swept as the box around it.</summary>
        public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hit, float maxDistance)
        {
            var min = Vector3.Min(point1, point2) - Vector3.one * radius;
            var max = Vector3.Max(point1, point2) + Vector3.one * radius;
            var hits = Cast((min + max) / 2, direction, maxDistance, (max - min) / 2);
            hit = hits.FirstOrDefault();
            return hits.Count > 0;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            return Colliders().Where(c => c.WorldBoxes().Any(b =>
                (Vector3.Max(b.min, Vector3.Min(position, b.max)) - position).sqrMagnitude <= radius * radius)).ToArray();
        }

        private static bool Overlaps(Collider a, Collider b, Vector3 offset = default) =>
            a.WorldBoxes(offset).Any(x => b.WorldBoxes().Any(y => x.Intersects(y, Margin)));

        /// <summary>
        /// One fixed step: bodies move by their velocity axis by axis and stop where they would enter
        /// a solid collider; then trigger overlaps that began or ended are reported to both objects.
        /// </summary>
        internal static void Step(float dt)
        {
            var colliders = Colliders();
            foreach (var body in Engine.LiveComponents<Rigidbody>().Where(b => !b.isKinematic).ToList())
            {
                var own = body.gameObject.Components.OfType<Collider>().Where(c => c.enabled && !c.isTrigger).ToList();
                var solids = colliders.Where(c => !c.isTrigger && c.gameObject != body.gameObject).ToList();
                if (body.useGravity) body.velocity += new Vector3(0, Gravity * dt, 0);
                bool grounded = false;
                for (int axis = 0; axis < 3; axis++)
                {
                    var step = Vector3.zero;
                    float v = body.velocity[axis];
                    if (v == 0) continue;
                    if (axis == 0) step.x = v * dt; else if (axis == 1) step.y = v * dt; else step.z = v * dt;
                    if (own.Any(c => solids.Any(s => Overlaps(c, s, step))))
                    {
                        if (axis == 1 && v < 0) grounded = true;
                        body.velocity = axis == 0 ? new Vector3(0, body.velocity.y, body.velocity.z)
                                      : axis == 1 ? new Vector3(body.velocity.x, 0, body.velocity.z)
                                      : new Vector3(body.velocity.x, body.velocity.y, 0);
                        continue;
                    }
                    body.transform.position += step;
                }
                if (grounded)
                {
                    var flat = new Vector3(body.velocity.x, 0, body.velocity.z);
                    // Grounded sliding loses a fixed 0.6 × 9.81 × dt of speed per step, about
                    // 0.118 at dt 0.02, and the material field is never read. In Unity, friction
                    // comes from the colliders' physic materials.
                    float speed = Mathf.Max(0, flat.magnitude - 0.6f * -Gravity * dt);
                    flat = flat.normalized * speed;
                    body.velocity = new Vector3(flat.x, 0, flat.z);
                }
            }

            // A pair forms between any trigger and any other enabled collider, with no Rigidbody
            // needed, unlike Unity, which needs a Rigidbody on one side. Only enter and exit are
            // reported here, never OnTriggerStay.
            var now = new HashSet<(Collider, Collider)>();
            foreach (var trigger in colliders.Where(c => c.isTrigger))
            {
                foreach (var other in colliders)
                {
                    if (other.gameObject == trigger.gameObject || other.isTrigger && now.Contains((other, trigger))) continue;
                    if (Overlaps(trigger, other)) now.Add((trigger, other));
                }
            }
            foreach (var pair in now.Where(p => !_touching.Contains(p)).ToList()) Notify(pair, "OnTriggerEnter");
            foreach (var pair in _touching.Where(p => !now.Contains(p)).ToList())
            {
                if (pair.Item1 && pair.Item2 && pair.Item1.gameObject.activeInHierarchy && pair.Item2.gameObject.activeInHierarchy) Notify(pair, "OnTriggerExit");
            }
            _touching.Clear();
            _touching.UnionWith(now);
        }

        private static void Notify((Collider, Collider) pair, string message)
        {
            foreach (var m in pair.Item1.gameObject.Components.OfType<MonoBehaviour>().ToList()) Messages.Send(m, message, pair.Item2);
            foreach (var m in pair.Item2.gameObject.Components.OfType<MonoBehaviour>().ToList()) Messages.Send(m, message, pair.Item1);
        }

        internal static void Reset() => _touching.Clear();
    }
}
