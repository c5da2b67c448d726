using System;
using UnityEngine;

namespace IXNOREN.Utils
{
    /// <summary>
    /// Float, vector and geometry helpers. Comparisons take an epsilon that defaults to
    /// DefaultEpsilon and count values within it (inclusive) as equal. Angles are in radians
    /// unless a name says degrees; GetAngle and AngleToDir measure from +x towards +y.
    /// </summary>
    public static class MathUtils
    {
        public const float DefaultEpsilon = 0.00001f;

        private const float TwoPi = Mathf.PI * 2f;

        /// <summary>
        /// How two directions relate, from their dot product.
        /// </summary>
        public enum DotClassification
        {
            Parallel,
            AntiParallel,
            Perpendicular,
            Transitive
        }

        #region Comparisons

        public static bool IsZero(this float value, float epsilon = DefaultEpsilon)
        {
            return Mathf.Abs(value) <= epsilon;
        }

        /// <summary>
        /// True when every component is within epsilon of zero.
        /// </summary>
        public static bool IsZero(this Vector3 value, float epsilon = DefaultEpsilon)
        {
            return IsZero(value.x, epsilon) && IsZero(value.y, epsilon) && IsZero(value.z, epsilon);
        }

        public static bool IsOne(this float value, float epsilon = DefaultEpsilon)
        {
            return IsZero(value - 1f, epsilon);
        }

        public static bool FloatEquals(this float a, float b, float epsilon = DefaultEpsilon)
        {
            return IsZero(a - b, epsilon);
        }

        /// <summary>
        /// Compares component by component.
        /// </summary>
        public static bool VectorEquals(this Vector3 a, Vector3 b, float epsilon = DefaultEpsilon)
        {
            return FloatEquals(a.x, b.x, epsilon) && FloatEquals(a.y, b.y, epsilon) && FloatEquals(a.z, b.z, epsilon);
        }

        /// <summary>
        /// Compares component by component, so q and -q, the same rotation, count as different.
        /// </summary>
        public static bool QuaternionEquals(this Quaternion a, Quaternion b, float epsilon = DefaultEpsilon)
        {
            return FloatEquals(a.x, b.x, epsilon) && FloatEquals(a.y, b.y, epsilon) && FloatEquals(a.z, b.z, epsilon) && FloatEquals(a.w, b.w, epsilon);
        }

        /// <summary>
        /// Inclusive at both ends.
        /// </summary>
        public static bool Between(this int value, int min, int max)
        {
            return value >= min && value <= max;
        }

        /// <summary>
        /// Inclusive at both ends.
        /// </summary>
        public static bool Between(float value, float min, float max)
        {
            return value >= min && value <= max;
        }

        public static bool Between01(float value)
        {
            return Between(value, 0f, 1f);
        }

        public static bool IsPowerOf2(this int value)
        {
            return value > 0 && (value & (value - 1)) == 0;
        }

        /// <summary>
        /// True for 2, 3, 5, 9, 17, ..., the sizes a diamond-square grid takes.
        /// </summary>
        public static bool IsPowerOf2Plus1(int value)
        {
            return IsPowerOf2(value - 1);
        }

        /// <summary>
        /// Classifies the dot product of a and b, expected to be unit vectors: within epsilon of 1
        /// is Parallel, of -1 AntiParallel, of 0 Perpendicular, anything else Transitive.
        /// </summary>
        public static DotClassification DotClassify(ref Vector3 a, ref Vector3 b, float epsilon)
        {
            float dot = Vector3.Dot(a, b);

            if (IsOne(dot, epsilon))
            {
                return DotClassification.Parallel;
            }

            if (IsOne(-dot, epsilon))
            {
                return DotClassification.AntiParallel;
            }

            if (IsZero(dot, epsilon))
            {
                return DotClassification.Perpendicular;
            }

            return DotClassification.Transitive;
        }

        public static DotClassification DotClassify(Vector3 a, Vector3 b, float epsilon)
        {
            return DotClassify(ref a, ref b, epsilon);
        }

        #endregion

        #region Scalars

        public static float Fract(float value)
        {
            return value - Mathf.Floor(value);
        }

        /// <summary>
        /// Fract that never returns 1: a tiny negative value, whose fraction rounds up to 1 in
        /// float, wraps to 0.
        /// </summary>
        public static float Fract01(float value)
        {
            float fract = Fract(value);
            return fract >= 1f ? 0f : fract;
        }

        /// <summary>
        /// Modulo whose result is always in 0..modulus-1, also for negative values: -1 mod 4 is 3.
        /// </summary>
        public static int ModCircular(int value, int modulus)
        {
            int result = value % modulus;
            return result < 0 ? result + modulus : result;
        }

        /// <summary>
        /// Floored modulo per component, in 0..modulus for a positive modulus.
        /// </summary>
        public static Vector3 Mod(Vector3 value, float modulus)
        {
            return new Vector3(
                value.x - modulus * Mathf.Floor(value.x / modulus),
                value.y - modulus * Mathf.Floor(value.y / modulus),
                value.z - modulus * Mathf.Floor(value.z / modulus));
        }

        /// <summary>
        /// The largest multiple of multiple that is not above value; -5 with 4 gives -8.
        /// </summary>
        public static int RoundDownToNearestSigned(int value, int multiple)
        {
            int remainder = ModCircular(value, multiple);
            return value - remainder;
        }

        /// <summary>
        /// The index of the cell of size cellSize that holds position, clamped to 0..cellCount-1.
        /// </summary>
        public static int GetCell(float position, int cellSize, int cellCount)
        {
            int cell = (int)MathF.Floor(position / cellSize);
            return Math.Clamp(cell, 0, cellCount - 1);
        }

        public static float Average(float a, float b, float c)
        {
            return (a + b + c) / 3f;
        }

        /// <summary>
        /// 2D dot product of (ax, ay) and (bx, by).
        /// </summary>
        public static float Dot2(float ax, float ay, float bx, float by)
        {
            return ax * bx + ay * by;
        }

        /// <summary>
        /// Hermite step: 0 at or below edge0, 1 at or above edge1, smooth between.
        /// </summary>
        public static float SmoothStep(float edge0, float edge1, float x)
        {
            float t = Mathf.Clamp01((x - edge0) / (edge1 - edge0));
            return t * t * (3f - 2f * t);
        }

        /// <summary>
        /// Wraps an angle in degrees into -180..180; 270 gives -90.
        /// </summary>
        public static float WrapAngle(this float degrees)
        {
            degrees %= 360f;

            if (degrees > 180f)
            {
                degrees -= 360f;
            }
            else if (degrees < -180f)
            {
                degrees += 360f;
            }

            return degrees;
        }

        public static float Rad2Deg(float radians)
        {
            return radians * Mathf.Rad2Deg;
        }

        public static float Deg2Rad(float degrees)
        {
            return degrees * Mathf.Deg2Rad;
        }

        #endregion

        #region Distances and angles

        public static float DistanceSq(float x1, float z1, float x2, float z2)
        {
            float dx = x2 - x1;
            float dz = z2 - z1;
            return dx * dx + dz * dz;
        }

        public static float DistanceSq(float x1, float y1, float z1, float x2, float y2, float z2)
        {
            float dx = x2 - x1;
            float dy = y2 - y1;
            float dz = z2 - z1;
            return dx * dx + dy * dy + dz * dz;
        }

        /// <summary>
        /// Distance from point to the closest point of the segment from a to b.
        /// </summary>
        public static float DistanceToSegment(Vector3 a, Vector3 b, Vector3 point)
        {
            Vector3 ab = b - a;
            float lengthSq = Vector3.Dot(ab, ab);

            if (IsZero(lengthSq))
            {
                return Vector3.Distance(a, point);
            }

            float t = Mathf.Clamp01(Vector3.Dot(point - a, ab) / lengthSq);
            return Vector3.Distance(a + ab * t, point);
        }

        /// <summary>
        /// Angle of direction from +x towards +y, in 0..2PI.
        /// </summary>
        public static float GetAngle(in Vector2 direction)
        {
            return WrapRadians(Mathf.Atan2(direction.y, direction.x));
        }

        /// <summary>
        /// GetAngle scaled to 0..1 over a full turn.
        /// </summary>
        public static float GetAngle01(in Vector2 direction)
        {
            return GetAngle(in direction) / TwoPi;
        }

        /// <summary>
        /// Angle of direction in the plane spanned by forward and tangent, from forward towards
        /// tangent, in 0..2PI.
        /// </summary>
        public static float GetAngle(Vector3 direction, Vector3 forward, Vector3 tangent)
        {
            return WrapRadians(Mathf.Atan2(Vector3.Dot(direction, tangent), Vector3.Dot(direction, forward)));
        }

        /// <summary>
        /// Unit vector at the given angle from +x towards +y.
        /// </summary>
        public static Vector2 AngleToDir(float radians)
        {
            return new Vector2(Mathf.Cos(radians), Mathf.Sin(radians));
        }

        /// <summary>
        /// Unsigned angle between a and b, in 0..PI.
        /// </summary>
        public static float AngleBetween(Vector3 a, Vector3 b)
        {
            float dot = Vector3.Dot(a.normalized, b.normalized);
            return MathF.Acos(Mathf.Clamp(dot, -1f, 1f));
        }

        /// <summary>
        /// Rotates (u, v) about (centerU, centerV) by radians, counterclockwise.
        /// </summary>
        public static Vector2 RotateUV(float u, float v, float centerU, float centerV, float radians)
        {
            float cos = Mathf.Cos(radians);
            float sin = Mathf.Sin(radians);
            float du = u - centerU;
            float dv = v - centerV;
            return new Vector2(centerU + du * cos - dv * sin, centerV + du * sin + dv * cos);
        }

        private static float WrapRadians(float radians)
        {
            return radians < 0f ? radians + TwoPi : radians;
        }

        #endregion

        #region Vectors

        /// <summary>
        /// The largest component.
        /// </summary>
        public static float Max(this Vector3 value)
        {
            return Mathf.Max(value.x, Mathf.Max(value.y, value.z));
        }

        public static Vector3 Max(Vector3 a, Vector3 b)
        {
            return new Vector3(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y), Mathf.Max(a.z, b.z));
        }

        public static Vector3 Min(Vector3 a, Vector3 b)
        {
            return new Vector3(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Min(a.z, b.z));
        }

        public static Vector3 MidPoint(Vector3 a, Vector3 b)
        {
            return (a + b) * 0.5f;
        }

        /// <summary>
        /// Component-wise product.
        /// </summary>
        public static Vector3 Multiply(this Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        #endregion

        #region Geometry

        public static Vector3 TriangleCentroid(Vector3 a, Vector3 b, Vector3 c)
        {
            return (a + b + c) / 3f;
        }

        /// <summary>
        /// Unit normal on the side from which a, b, c run counterclockwise in Unity's left-handed
        /// space: for (0,0,0), (1,0,0), (1,0,1) it is up.
        /// </summary>
        public static Vector3 TriangleNormalCCW(Vector3 a, Vector3 b, Vector3 c)
        {
            return Vector3.Cross(c - a, b - a).normalized;
        }

        public static float TriangleArea(Vector3 a, Vector3 b, Vector3 c)
        {
            return Vector3.Cross(b - a, c - a).magnitude * 0.5f;
        }

        /// <summary>
        /// Positive in front of the plane (the side the normal points to), negative behind.
        /// </summary>
        public static float SignedDistanceToPlane(Vector3 point, Vector3 planeOrigin, Vector3 planeNormal)
        {
            return Vector3.Dot(point - planeOrigin, planeNormal.normalized);
        }

        /// <summary>
        /// The point projected onto the plane along its normal.
        /// </summary>
        public static Vector3 PointOnPlane(Vector3 point, Vector3 planeOrigin, Vector3 planeNormal)
        {
            Vector3 normal = planeNormal.normalized;
            return point - normal * Vector3.Dot(point - planeOrigin, normal);
        }

        /// <summary>
        /// Bounds from a minimum corner and a size.
        /// </summary>
        public static Bounds CreateBounds(Vector3 min, Vector3 size)
        {
            return new Bounds(min + size * 0.5f, size);
        }

        public static Bounds CreateBounds(float minX, float maxX, float minY, float maxY, float minZ, float maxZ)
        {
            return CreateBounds(new Vector3(minX, minY, minZ), new Vector3(maxX - minX, maxY - minY, maxZ - minZ));
        }

        #endregion

        #region Random points

        /// <summary>
        /// A uniform point in the box of half-size extents around center, turned by rotation.
        /// </summary>
        public static Vector3 RandomPointInBox(System.Random rng, Vector3 center, Vector3 extents, Quaternion rotation)
        {
            Vector3 local = new Vector3(
                extents.x * rng.NextFloatSigned(),
                extents.y * rng.NextFloatSigned(),
                extents.z * rng.NextFloatSigned());
            return center + rotation * local;
        }

        /// <summary>
        /// RandomPointInCollider turned by the collider's own rotation.
        /// </summary>
        public static Vector3 RandomPointInCollider(System.Random rng, Collider collider)
        {
            return RandomPointInCollider(rng, collider, collider.transform.rotation);
        }

        /// <summary>
        /// A point in the collider's own shape (PhysicsUtils.GetIdentityBounds) scaled by its
        /// transform, around the centre of its world bounds and turned by rotation. A sphere
        /// collider gives a point in the sphere, any other shape one in its box.
        /// </summary>
        public static Vector3 RandomPointInCollider(System.Random rng, Collider collider, Quaternion rotation)
        {
            Vector3 center = collider.bounds.center;
            Vector3 scale = collider.transform.lossyScale;

            if (collider is SphereCollider sphere)
            {
                Vector3 local;
                do
                {
                    local = RandomPointInBox(rng, Vector3.zero, Vector3.one, Quaternion.identity);
                }
                while (local.sqrMagnitude > 1f);

                return center + rotation * Vector3.Scale(local * sphere.radius, scale);
            }

            Bounds identity = collider.GetIdentityBounds();
            return RandomPointInBox(rng, center, Vector3.Scale(identity.extents, scale), rotation);
        }

        #endregion
    }
}
