// Stand-in for Final IK's IKConstraintBend: bends a limb toward a goal with a weight.
using UnityEngine;

namespace RootMotion.FinalIK
{
    /// <summary>
    /// Bend goal and weight, as set.
    /// </summary>
    public class IKConstraintBend
    {
        public Transform bendGoal;
        public float weight;
    }
}
