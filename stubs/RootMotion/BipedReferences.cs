// Stand-in for Final IK's BipedReferences: the bones of a biped rig that a biped IK solver works on.
using UnityEngine;

namespace RootMotion
{
    /// <summary>
    /// The rig's bones, as assigned.
    /// </summary>
    public class BipedReferences
    {
        public Transform root;
        public Transform pelvis;
        public Transform leftThigh;
        public Transform leftCalf;
        public Transform leftFoot;
        public Transform rightThigh;
        public Transform rightCalf;
        public Transform rightFoot;
        public Transform leftUpperArm;
        public Transform leftForearm;
        public Transform leftHand;
        public Transform rightUpperArm;
        public Transform rightForearm;
        public Transform rightHand;
        public Transform head;
        public Transform[] spine = new Transform[0];
    }
}
