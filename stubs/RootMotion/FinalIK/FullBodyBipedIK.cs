// Stand-in for Final IK's FullBodyBipedIK: the full-body biped IK component with its solver and bone
// references. Solves nothing here: it keeps the values set on it.
using UnityEngine;

namespace RootMotion.FinalIK
{
    /// <summary>
    /// Holds the biped references and the solver settings.
    /// </summary>
    public class FullBodyBipedIK : MonoBehaviour
    {
        public BipedReferences references = new BipedReferences();

        public IKSolverFullBodyBiped solver = new IKSolverFullBodyBiped();

        /// <summary>
        /// Takes the rig's bones and the bone the solver is rooted at.
        /// </summary>
        public void SetReferences(BipedReferences references, Transform rootBone)
        {
            this.references = references;
            solver.rootNode = rootBone;
        }
    }
}
