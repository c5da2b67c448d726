/*
 * Turns Final IK foot grounding into footstep events. After each grounder IK pass it compares
 * every leg's grounded state with the previous pass and, when a foot goes from airborne to
 * grounded, raises a footstep at that foot's position for the animator's entity.
 */
using RootMotion.FinalIK;
using UnityEngine;

namespace IXNOREN.Animation
{
    public sealed class HumanoidIKFootstepDetector
    {
        private CharacterAnimator Animator;
        private GrounderFBBIK FootGrounder;

        private Transform LeftFootTransform;
        private Transform RightFootTransform;

        /// <summary>
        /// Starting as grounded means feet already on the ground produce no footstep on the first
        /// pass.
        /// </summary>
        private bool WasLeftFootGrounded = true;
        private bool WasRightFootGrounded = true;

        public HumanoidIKFootstepDetector(CharacterAnimator animator, GrounderFBBIK grounder)
        {
            Animator = animator;
            FootGrounder = grounder;

            // Plain assignment replaces any handler already on this grounder's OnPostIK instead of
            // adding to it.
            FootGrounder.OnPostIK = new Grounder.GrounderDelegate(OnPostIK);
        }

        private void OnPostIK()
        {
            // Foot transforms are resolved lazily on the first IK pass rather than in the
            // constructor.
            if (LeftFootTransform == null)
            {
                LeftFootTransform = Animator.GetRigPart(RigKey.FootLeft);
                RightFootTransform = Animator.GetRigPart(RigKey.FootRight);
            }

            // Leg 0 is treated as the left foot and leg 1 as the right.
            bool isLeftGrounded = FootGrounder.solver.legs[0].isGrounded;
            bool isRightGrounded = FootGrounder.solver.legs[1].isGrounded;

            if (!WasLeftFootGrounded && isLeftGrounded)
            {
                AnimationEvents.TriggerFootstepEvent(Animator.EntityGuid, LeftFootTransform.position);
            }
            if (!WasRightFootGrounded && isRightGrounded)
            {
                AnimationEvents.TriggerFootstepEvent(Animator.EntityGuid, RightFootTransform.position);
            }

            WasLeftFootGrounded = isLeftGrounded;
            WasRightFootGrounded = isRightGrounded;
        }
    }
}
