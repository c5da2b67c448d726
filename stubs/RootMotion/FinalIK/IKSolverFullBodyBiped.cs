// Stand-in for Final IK's IKSolverFullBodyBiped: the full-body biped solver's effectors, chains and
// mappings, as settings. Solves nothing.
using UnityEngine;

namespace RootMotion.FinalIK
{
    /// <summary>
    /// The hand effectors, arm chains and arm mappings the game sets.
    /// </summary>
    public class IKSolverFullBodyBiped
    {
        public Transform rootNode;

        public IKEffector leftHandEffector { get; } = new IKEffector();
        public IKEffector rightHandEffector { get; } = new IKEffector();

        public FBIKChain leftArmChain { get; } = new FBIKChain();
        public FBIKChain rightArmChain { get; } = new FBIKChain();

        public IKMappingLimb leftArmMapping { get; } = new IKMappingLimb();
        public IKMappingLimb rightArmMapping { get; } = new IKMappingLimb();
    }
}
