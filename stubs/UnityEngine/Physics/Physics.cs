// Stand-in for UnityEngine.Physics: ray and overlap queries over the active colliders, layer masks and trigger interaction honoured.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
    }

    public static partial class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers { get; set; } = true;

        /// <summary>Colliders read their transforms whenever asked, so there is nothing to push.</summary>
        public static void SyncTransforms() { }

        internal static IEnumerable<Collider> LiveColliders() =>
            GameObject.AllGameObjects.ToArray().SelectMany(g => g.ComponentsRaw.OfType<Collider>()).Where(c => c.Live);

        static IEnumerable<Collider> Candidates(int layerMask, QueryTriggerInteraction q)
        {
            bool triggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            return LiveColliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && (triggers || !c.isTrigger));
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Raycast(origin, direction, out _, maxDistance, layerMask, queryTriggerInteraction);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var hits = RaycastAll(origin, direction, maxDistance, layerMask, queryTriggerInteraction);
            hitInfo = hits.OrderBy(h => h.distance).FirstOrDefault(); // the nearest; the first found among equals
            return hits.Length > 0;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var hits = new List<RaycastHit>();
            if (direction == Vector3.zero) return hits.ToArray();
            var dir = direction.normalized;
            foreach (var c in Candidates(layerMask, queryTriggerInteraction))
            {
                // The shape is rebuilt from the collider's current transform on every query, so a
                // moved object is seen at once. In Unity, queries see transforms as of the last
                // simulation step or Physics.SyncTransforms unless autoSyncTransforms is on.
                var shape = c.WorldShape();
                if (!shape.Raycast(origin, dir, maxDistance, out float d)) continue;
                var p = origin + dir * d;
                hits.Add(new RaycastHit { collider = c, distance = d, point = p, normal = shape.Normal(p) });
            }
            return hits.ToArray();
        }

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = AllLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Overlap(Shape.Box(center, halfExtents, orientation), layerMask, queryTriggerInteraction).ToArray();

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents) => OverlapBox(center, halfExtents, Quaternion.identity);

        public static int OverlapBoxNonAlloc(Vector3 center, Vector3 halfExtents, Collider[] results, Quaternion orientation, int mask = AllLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Fill(Overlap(Shape.Box(center, halfExtents, orientation), mask, queryTriggerInteraction), results);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Overlap(Shape.Sphere(position, radius), layerMask, queryTriggerInteraction).ToArray();

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Fill(Overlap(Shape.Sphere(position, radius), layerMask, queryTriggerInteraction), results);

        /// <summary>
        /// Each collider is tested with Shape.Overlaps, a closest-point search that counts shapes
        /// within 1e-4 of touching, rather than PhysX's contact test.
        /// </summary>
        static IEnumerable<Collider> Overlap(Shape query, int layerMask, QueryTriggerInteraction q) =>
            Candidates(layerMask, q).Where(c => c.WorldShape().Overlaps(query));

        static int Fill(IEnumerable<Collider> hits, Collider[] results)
        {
            int n = 0;
            foreach (var c in hits)
            {
                if (n >= results.Length) break;
                results[n++] = c;
            }
            return n;
        }
    }
}
