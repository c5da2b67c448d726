/*
 * Linear ramp across a slab: the distance from the plane through StartPoint along Direction, as
 * MathUtils reports it, is clamped to 0..Length and divided by Length. With Length 2, a distance
 * of 1.5 gives 0.75, and any negative distance gives 0.
 */
using UnityEngine;

namespace IXNOREN.Utils
{
    public sealed class GradientNoise : NoiseBase
    {
        public Vector3 StartPoint { get; set; } = Vector3.zero;
        public Vector3 Direction { get; set; } = new Vector3(1, 0, 0);
        public float Length { get; set; } = 1f;

        public override float GetValue(float x, float y)
        {
            // 2D samples lie on the z = 0 plane.
            return GetValue(x, y, 0);
        }

        public override float GetValue(float x, float y, float z)
        {
            var distance = MathUtils.SignedDistanceToPlane(new Vector3(x, y, z), StartPoint, Direction);
            distance = Mathf.Clamp(distance, 0, Length);
            distance /= Length;
            distance = Mathf.Lerp(0, 1, distance);

            return distance;
        }
    }
}
