// Stand-in for UnityEngine's Plane: a plane given by its normal and its distance from the origin, with signed
// distances and the closest point on it.
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// The points p with Dot(normal, p) + distance == 0; the side the normal points to is positive.
    /// </summary>
    public struct Plane
    {
        public Vector3 normal { get; set; }
        public float distance { get; set; }

        /// <summary>Signed distance from the plane to point: positive on the side the normal points to.</summary>
        public float GetDistanceToPoint(Vector3 point) => Vector3.Dot(normal, point) + distance;

        /// <summary>The point of the plane nearest to point.</summary>
        public Vector3 ClosestPointOnPlane(Vector3 point) => point - normal * GetDistanceToPoint(point);

        public override string ToString() => "(normal:" + normal + ", distance:" + distance.ToString("F2", CultureInfo.InvariantCulture) + ")";
    }
}
