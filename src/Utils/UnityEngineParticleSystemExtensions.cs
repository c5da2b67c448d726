using UnityEngine;

namespace IXNOREN.Utils
{
    /// <summary>
    /// Fits a particle system's emission shape to world bounds.
    /// </summary>
    public static class UnityEngineParticleSystemExtensions
    {
        /// <summary>
        /// Makes the emission shape a box of the bounds' size, capped per axis by limit when one is
        /// given, centred on the bounds and turned by rotation. Position and rotation are set in the
        /// system's local space, as the shape module holds them.
        /// </summary>
        public static void FitEmissionToBounds(this ParticleSystem particleSystem, Bounds bounds, Quaternion rotation, Vector3? limit)
        {
            Vector3 size = limit.HasValue ? MathUtils.Min(bounds.size, limit.Value) : bounds.size;
            Transform transform = particleSystem.transform;

            ParticleSystem.ShapeModule shape = particleSystem.shape;
            shape.shapeType = ParticleSystemShapeType.Box;
            shape.scale = size;
            shape.position = transform.InverseTransformPoint(bounds.center);
            shape.rotation = (Quaternion.Inverse(transform.rotation) * rotation).eulerAngles;
        }
    }
}
