/*
 * Geometric intersection tests that return a three-way result: none, intersecting or parallel. The
 * box-circle test works on axis-aligned bounds by clamping the circle centre into the box. The
 * line-plane test normalizes the segment into a ray and delegates to the ray-plane test. It then
 * keeps only hits within the segment's length and decides how a segment lying in the plane is
 * reported.
 */
using UnityEngine;

namespace IXNOREN.Utils {
    public static class Intersects {

        public enum IntersectionType { None, Intersects, Parallel }

        /// <summary>
        /// Returns whether the bounding box at the given position with the specified dimensions intersects the given circle.
        /// </summary>
        public static IntersectionType BoxCircle(float boxMinX, float boxMaxX, float boxMinY, float boxMaxY, float circleX, 
            float circleY, float circleRadius) {
            
            // Clamping the centre gives the box point nearest to it; a centre inside the box
            // clamps to itself, giving distance zero.
            float closestBoundX = Mathf.Clamp(circleX, boxMinX, boxMaxX);
            float closestBoundY = Mathf.Clamp(circleY, boxMinY, boxMaxY);

            float distanceX = circleX - closestBoundX;
            float distanceY = circleY - closestBoundY;

            // Compares squared lengths to avoid a square root; the strict comparison means a
            // circle that only touches the box edge counts as no intersection.
            if(distanceX * distanceX + distanceY * distanceY < (circleRadius*circleRadius)) {
                return IntersectionType.Intersects;
            }

            return IntersectionType.None;
        }

        public static IntersectionType RayPlane(Vector3 rayOrigin, Vector3 rayDirection, Vector3 planeOrigin,
            Vector3 planeNormal, out float distance)
        {
            // assuming vectors are all normalized
            float denominator = Vector3.Dot(rayDirection, planeNormal);
            // Equals Dot(planeOrigin - rayOrigin, planeNormal); dividing it by the denominator
            // gives the ray parameter at which the ray meets the plane.
            float numerator = Vector3.Dot(planeOrigin, planeNormal) - Vector3.Dot(rayOrigin, planeNormal);
            
            if (MathUtils.IsZero(denominator, 0.0001f)) {
                // For a parallel ray, distance holds the origin's signed offset from the plane
                // instead of a ray parameter, so callers can tell whether the ray lies in the
                // plane.
                distance = MathUtils.SignedDistanceToPlane(rayOrigin, planeOrigin, planeNormal);
                return IntersectionType.Parallel;
            }
            else {
                distance = numerator / denominator;
                // A negative value means the plane is behind the origin; that case falls through
                // to None while distance still holds the value.
                if (distance >= 0) {
                    return IntersectionType.Intersects;
                }
            }

            return IntersectionType.None;
        }

        public static IntersectionType LinePlane(Vector3 p0, Vector3 p1, Vector3 planeOrigin,
            Vector3 planeNormal, out Vector3? intersectionPoint, out float distance, 
            bool isRayOnPlaneIntersects = true)
        {
            intersectionPoint = null;
            // Normalizing makes RayPlane's distance a length along the segment, comparable with
            // the segment length below; when p0 equals p1 Unity gives a zero vector, which lands
            // in the parallel branch.
            Vector3 rayDirection = (p1 - p0).normalized;
            IntersectionType result = RayPlane(p0, rayDirection, planeOrigin, planeNormal, out distance);
            if (result == IntersectionType.Intersects) {
                // The ray will intersect, but is the intersection within the bounds of the segment?
                if (distance >= 0 && distance < Vector3.Distance(p0, p1)) {
                    intersectionPoint = p0 + (rayDirection * distance);
                    return IntersectionType.Intersects;
                }

                return IntersectionType.None;
            }
            else if (result == IntersectionType.Parallel) {
                intersectionPoint = p0; // we want a point on the line, any point
                // A parallel segment counts as intersecting only when its offset from the plane is
                // near zero and isRayOnPlaneIntersects is set; intersectionPoint stays p0 either
                // way.
                if (MathUtils.IsZero(distance, 0.0001f) & isRayOnPlaneIntersects) {
                    return IntersectionType.Intersects;
                }
                return IntersectionType.Parallel;
            }

            return IntersectionType.None;
        }
    }
}
