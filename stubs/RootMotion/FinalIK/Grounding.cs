// Stand-in for Final IK's Grounding: the grounding solver's settings (ray layers, foot rotation limit,
// quality) and its legs. Nothing is raycast, so no leg is added.
using UnityEngine;

namespace RootMotion.FinalIK
{
    /// <summary>
    /// Grounding settings, as set, and the legs.
    /// </summary>
    public class Grounding
    {
        /// <summary>
        /// How the ground under each foot is sampled.
        /// </summary>
        public enum Quality
        {
            Simple
        }

        /// <summary>
        /// One grounded leg.
        /// </summary>
        public class Leg
        {
            public bool isGrounded { get; set; }
        }

        public LayerMask layers;
        public float maxFootRotationAngle;
        public Quality quality;
        public Leg[] legs = new Leg[0];
    }
}
