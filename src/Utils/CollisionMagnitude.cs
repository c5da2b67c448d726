using UnityEngine;

namespace IXNOREN.Utils
{
    /// <summary>
    /// Grades a collision by the speed at which the two bodies met (the length of its relative
    /// velocity, in units per second).
    /// </summary>
    public static class CollisionMagnitude
    {
        private const float SmallSpeed = 1f;
        private const float MediumSpeed = 3f;
        private const float LargeSpeed = 6f;
        private const float ExtraLargeSpeed = 10f;

        /// <summary>
        /// Below 1 is None, then Small from 1, Medium from 3, Large from 6 and ExtraLarge from 10.
        /// A null collision is None.
        /// </summary>
        public static CollisionMagnitudeType Classify(Collision collision)
        {
            if (collision == null)
            {
                return CollisionMagnitudeType.None;
            }

            float speed = collision.relativeVelocity.magnitude;

            if (speed >= ExtraLargeSpeed)
            {
                return CollisionMagnitudeType.ExtraLarge;
            }

            if (speed >= LargeSpeed)
            {
                return CollisionMagnitudeType.Large;
            }

            if (speed >= MediumSpeed)
            {
                return CollisionMagnitudeType.Medium;
            }

            if (speed >= SmallSpeed)
            {
                return CollisionMagnitudeType.Small;
            }

            return CollisionMagnitudeType.None;
        }
    }
}
