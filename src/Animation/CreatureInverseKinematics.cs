/*
 * An InverseKinematics variant whose every override has an empty body, so for creatures the calls
 * to toggle IK, ground feet, look at objects or place hands are accepted but do nothing.
 */
using RootMotion.FinalIK;
using UnityEngine;

namespace IXNOREN.Animation
{
    public class CreatureInverseKinematics : InverseKinematics
    {
        public override void ToggleIK(bool active)
        {
        }

        public override void EnableFootGrounding()
        {
        }

        public override void DisableFootGrounding()
        {
        }

        public override void BeginLookAt(GameObject go)
        {
        }

        public override void EndLookAt()
        {
        }

        public override void BeginPlaceHandOn(IKHandTarget target)
        {
        }

        public override void EndPlaceHandOn(IKHandTarget target)
        {
        }
    }
}
