using UnityEngine;

namespace IXNOREN.Utils
{
    /// <summary>
    /// All checks return false past maxDistance. Anything on the mask layers between source and
    /// target blocks the sight line.
    /// </summary>
    public static class LineOfSight
    {
        /// <summary>
        /// Peforms a raycast collision test from source to target with ignored GameObjects.
        /// </summary>
        /// <returns>True if the target is in sight; Otherwise, false.</returns>
        public static bool IsInSight(Vector3 source, Vector3 target, float maxDistance, int layerMask, params GameObject[] ignored)
        {
            var diff = target - source;
            var dist = diff.magnitude;

            // A target exactly at maxDistance still counts as in range.
            if (dist > maxDistance)
                return false;

            var norm = diff.normalized;
            // A null or empty ignored list uses the plain raycast. Otherwise the exclusion raycast
            // skips colliders belonging to the ignored objects.
            if (CollectionUtils.IsNullOrEmpty(ignored))
                return !Physics.Raycast(source, norm, dist, layerMask);

            return !PhysicsUtils.RaycastExclude(source, norm, dist, out var _, layerMask, true, ignored);
        }

        /// <summary>
        /// Performs a limited directional and raycast collision test from source to target with ignored GameObjects.
        /// </summary>
        /// <returns>True if the target is in sight; Otherwise, false.</returns>
        public static bool IsInSight(Vector3 forward, Vector3 source, Vector3 target, float maxDistance, float fieldOFViewRads, params GameObject[] ignored)
            => IsInSight(forward, source, target, maxDistance, fieldOFViewRads, LayerMasks.BlocksVisiblity, ignored);

        /// <summary>
        /// Performs a limited directional and raycast collision test from source to target with ignored GameObjects.
        /// </summary>
        /// <returns>True if the target is in sight; Otherwise, false.</returns>
        public static bool IsInSight(Vector3 forward, Vector3 source, Vector3 target, float maxDistance, float fieldOfViewRads, int layerMask, params GameObject[] ignored)
        {
            var diff = target - source;
            var dist = diff.magnitude;

            if (dist > maxDistance)
                return false;

            var angl = diff.normalized;
            // fieldOfViewRads is compared to the angle from forward, so it is half the full view
            // cone. For example, 0.5 rad allows about 57° in total.
            if (MathUtils.AngleBetween(forward, angl) > fieldOfViewRads)
                return false;

            if (CollectionUtils.IsNullOrEmpty(ignored))
                return !Physics.Raycast(source, angl, dist, layerMask);
                
            return !PhysicsUtils.RaycastExclude(source, angl, dist, out var _, layerMask, true, ignored);
        }
    }
}
