// Stand-in for UnityEngine's Physics: the queries test the live colliders (enabled, on a GameObject active in the
// scene, not a prefab asset) whose layer is in the mask, by each collider kind's shape (see Collider); triggers are
// hit unless the query says QueryTriggerInteraction.Ignore (UseGlobal hits them, as Unity's default does). A ray does
// not hit a collider it starts inside; a sweep that starts overlapping one hits it at distance 0, with a zero point
// and the normal against the sweep, as Unity documents. "All" queries give their hits unsorted. Keeps gravity, which
// the physics step (PhysicsStep) applies to Rigidbodies.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        private const int DefaultRaycastLayers = ~(1 << 2);
        private const int AllLayers = ~0;

        /// <summary>The acceleration the physics step gives to Rigidbodies that use gravity.</summary>
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(origin, direction, out _, maxDistance, layerMask, queryTriggerInteraction);
        }

        /// <summary>The nearest hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default;
            foreach (RaycastHit hit in SphereCastAll(origin, 0f, direction, maxDistance, layerMask, queryTriggerInteraction))
            {
                if (hitInfo.collider == null || hit.distance < hitInfo.distance)
                {
                    hitInfo = hit;
                }
            }
            return hitInfo.collider != null;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(ray.Origin, ray.Direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return SphereCastAll(ray.Origin, 0f, ray.Direction, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return SphereCastAll(origin, 0f, direction, maxDistance, layerMask, queryTriggerInteraction);
        }

        /// <summary>Also the rays' query, with radius 0 (a ray reports no overlap at its start).</summary>
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Vector3 unit = direction.normalized;
            var hits = new List<RaycastHit>();
            foreach (Collider collider in LiveColliders(layerMask, queryTriggerInteraction))
            {
                if (radius > 0f && collider.OverlapsSphere(origin, radius))
                {
                    hits.Add(new RaycastHit { collider = collider, normal = -unit });
                }
                else if (collider.Sweep(origin, unit, radius, maxDistance, out float distance, out Vector3 normal))
                {
                    hits.Add(new RaycastHit { collider = collider, point = origin + unit * distance - normal * radius, normal = normal, distance = distance });
                }
            }
            return hits.ToArray();
        }

        /// <summary>A hit's point is the collider's point nearest to the box's centre where it stops.</summary>
        public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Vector3 unit = direction.normalized;
            var hits = new List<RaycastHit>();
            foreach (Collider collider in LiveColliders(layerMask, queryTriggerInteraction))
            {
                if (collider.OverlapsBox(center, orientation, halfExtents))
                {
                    hits.Add(new RaycastHit { collider = collider, normal = -unit });
                }
                else if (collider.SweepBox(center, unit, orientation, halfExtents, maxDistance, out float distance, out Vector3 normal))
                {
                    hits.Add(new RaycastHit { collider = collider, point = collider.ClosestPoint(center + unit * distance), normal = normal, distance = distance });
                }
            }
            return hits.ToArray();
        }

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return LiveColliders(layerMask, queryTriggerInteraction).FindAll(collider => collider.OverlapsBox(center, orientation, halfExtents)).ToArray();
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return LiveColliders(layerMask, queryTriggerInteraction).FindAll(collider => collider.OverlapsSphere(position, radius)).ToArray();
        }

        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return OverlapBox(center, halfExtents, orientation, layerMask, queryTriggerInteraction).Length > 0;
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return OverlapSphere(position, radius, layerMask, queryTriggerInteraction).Length > 0;
        }

        /// <summary>
        /// The colliders the queries and the physics step see: enabled, on a GameObject active in the scene whose layer
        /// is in layerMask; triggers unless queryTriggerInteraction is Ignore.
        /// </summary>
        internal static List<Collider> LiveColliders(int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            var colliders = new List<Collider>();
            foreach (GameObject gameObject in GameObject.SceneObjects)
            {
                if ((layerMask & (1 << gameObject.layer)) == 0)
                {
                    continue;
                }
                foreach (Component component in gameObject.ComponentList)
                {
                    if (component is Collider collider && collider.enabled && !(collider.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore) && gameObject.activeInHierarchy)
                    {
                        colliders.Add(collider);
                    }
                }
            }
            return colliders;
        }
    }
}
