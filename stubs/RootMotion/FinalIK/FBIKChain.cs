// Stand-in for Final IK's FBIKChain: a limb chain of the full-body solver with its reach and push
// settings and its bend constraint.
namespace RootMotion.FinalIK
{
    /// <summary>
    /// Chain settings, as set.
    /// </summary>
    public class FBIKChain
    {
        /// <summary>
        /// How reach and push are smoothed.
        /// </summary>
        public enum Smoothing
        {
            None,
            Exponential
        }

        public float reach;
        public float push;
        public float pushParent;
        public Smoothing reachSmoothing;
        public Smoothing pushSmoothing;
        public IKConstraintBend bendConstraint = new IKConstraintBend();
    }
}
