// Stand-in for Unity's navigation (UnityEngine.AI): the navmesh is the set of walkable boxes of the
// colliders collected at bake time; an agent walks straight to its destination on top of them and keeps to them.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.AI
{
    public enum NavMeshCollectGeometry { RenderMeshes, PhysicsColliders }

    public struct NavMeshBuildSettings { }

    public struct NavMeshBuildMarkup { }

    public struct NavMeshBuildSource
    {
        internal Bounds[] Boxes;
    }

    public struct NavMeshDataInstance { }

    public class NavMeshData : Object
    {
        internal List<Bounds> Surfaces = new List<Bounds>();
    }

    public static class NavMesh
    {
        internal static readonly List<NavMeshData> Added = new List<NavMeshData>();

        public static void RemoveAllNavMeshData() => Added.Clear();

        public static NavMeshDataInstance AddNavMeshData(NavMeshData data)
        {
            Added.Add(data);
            return new NavMeshDataInstance();
        }

        public static NavMeshBuildSettings GetSettingsByID(int agentTypeID) => new NavMeshBuildSettings();

        /// <summary>The highest walkable top at the point that is no more than a step above or below it.</summary>
        internal static float? SurfaceBelow(Vector3 point, float stepHeight)
        {
            var tops = Added.SelectMany(d => d.Surfaces)
                .Where(b => point.x >= b.min.x && point.x <= b.max.x && point.z >= b.min.z && point.z <= b.max.z && Mathf.Abs(b.max.y - point.y) <= stepHeight)
                .Select(b => b.max.y).ToList();
            return tops.Count == 0 ? (float?)null : tops.Max();
        }
    }

    public static class NavMeshBuilder
    {
        public static void CollectSources(Bounds includedWorldBounds, int includedLayerMask, NavMeshCollectGeometry geometry, int defaultArea,
                                          List<NavMeshBuildMarkup> markups, List<NavMeshBuildSource> results)
        {
            results.Clear();
            foreach (var collider in Engine.LiveComponents<Collider>().Where(c => c.enabled && !c.isTrigger && (includedLayerMask & (1 << c.gameObject.layer)) != 0))
            {
                var boxes = collider.WorldBoxes().Where(b => b.Intersects(includedWorldBounds)).ToArray();
                if (boxes.Length > 0) results.Add(new NavMeshBuildSource { Boxes = boxes });
            }
        }

        public static NavMeshData BuildNavMeshData(NavMeshBuildSettings buildSettings, List<NavMeshBuildSource> sources, Bounds localBounds, Vector3 position, Quaternion rotation)
        {
            if (sources.Count == 0) return null;
            var data = new NavMeshData();
            data.Surfaces.AddRange(sources.SelectMany(s => s.Boxes));
            return data;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        private const float StepHeight = 0.6f;
        private const float Radius = 0.3f;
        private const float Height = 2f;
        public float speed = 3.5f;
        public float stoppingDistance;
        public bool isStopped;
        private Vector3? _destination;
        private Vector3? _lastStanding;

        public bool isOnNavMesh => isActiveAndEnabled && NavMesh.Added.Count > 0;
        public Vector3 destination => _destination ?? transform.position;

        public bool SetDestination(Vector3 target)
        {
            if (!isOnNavMesh) return false;
            _destination = target;
            return true;
        }

        public void ResetPath() => _destination = null;

        /// <summary>
        /// The walkable top the body can stand on at the point: none when there is no baked top within a
        /// step, or when a solid collider of another object is where the body would be above that step.
        /// </summary>
        private float? Standing(Vector3 point)
        {
            var top = NavMesh.SurfaceBelow(point, StepHeight);
            if (!top.HasValue) return null;
            var body = Bounds.FromMinMax(new Vector3(point.x - Radius, top.Value + StepHeight, point.z - Radius), new Vector3(point.x + Radius, top.Value + Height, point.z + Radius));
            bool blocked = Engine.LiveComponents<Collider>().Any(c => c.enabled && !c.isTrigger && c.gameObject != gameObject
                && c.WorldBoxes().Any(b => body.Intersects(b)));
            return blocked ? null : top;
        }

        internal void Step(float dt)
        {
            if (!isOnNavMesh) return;
            var position = transform.position;
            if (_destination.HasValue && !isStopped)
            {
                var target = _destination.Value;
                var flat = new Vector3(target.x, position.y, target.z);
                if (Vector3.Distance(flat, position) <= Mathf.Max(stoppingDistance, 0.01f)) _destination = null;
                else
                {
                    transform.forward = flat - position;
                    position = Vector3.MoveTowards(position, flat, speed * dt);
                }
            }
            var surface = Standing(position);
            if (surface.HasValue)
            {
                position.y = surface.Value;
                _lastStanding = transform.position = position;
            }
            else
            {
                // Off the navmesh, or no room for the body: it stays where it stood and a walk ends.
                if (_lastStanding.HasValue) transform.position = _lastStanding.Value;
                _destination = null;
            }
            if (_destination.HasValue)
            {
                var below = NavMesh.SurfaceBelow(_destination.Value, StepHeight);
                if (below.HasValue) _destination = new Vector3(_destination.Value.x, below.Value, _destination.Value.z);
            }
        }
    }
}
