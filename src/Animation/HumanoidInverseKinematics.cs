/*
 * Humanoid IK built on Final IK. On Start it adds or reuses a FullBodyBipedIK on the animator's
 * object, fills it with biped bone references from the animator's rig slots, then adds a
 * GrounderFBBIK driven by that solver and, if enabled, a footstep detector. Foot grounding is
 * switched through the grounder's weight, while ToggleIK enables or disables both components. Hand
 * placement copies an IKHandTarget's settings onto the matching arm's effector, chain and mapping
 * and records the target in ActiveTargets so the base class can release it once invalid; ending a
 * placement zeroes those settings again.
 */
using RootMotion;
using RootMotion.FinalIK;
using System.Collections.Generic;
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.Animation
{
    public sealed class HumanoidInverseKinematics : InverseKinematics
    {
        private FullBodyBipedIK IKImplementor;
        private GrounderFBBIK FootGrounder;
        private HumanoidIKFootstepDetector FootstepDetector;

        public bool GenerateFootstepEvents = true;

        protected override void Start()
        {
            // base.Start has to run first because it resolves Animator, which both initializers
            // read.
            base.Start();
            InitializeIK();
            // The grounder is linked to IKImplementor, so the IK solver must be set up before it.
            InitializeFootGrounder();
        }

        private void InitializeIK()
        {
            IKImplementor = Animator.gameObject.GetOrAddComponent<FullBodyBipedIK>();

            // Root is the animator's own transform, and the spine chain is given lower segment
            // first, then middle.
            BipedReferences bipedReferences = new BipedReferences
            {
                root = Animator.gameObject.transform,
                pelvis = Animator.GetRigPart(RigKey.Pelvis),
                leftThigh = Animator.GetRigPart(RigKey.UpperLegLeft),
                leftCalf = Animator.GetRigPart(RigKey.LowerLegLeft),
                leftFoot = Animator.GetRigPart(RigKey.FootLeft),
                rightThigh = Animator.GetRigPart(RigKey.UpperLegRight),
                rightCalf = Animator.GetRigPart(RigKey.LowerLegRight),
                rightFoot = Animator.GetRigPart(RigKey.FootRight),
                leftUpperArm = Animator.GetRigPart(RigKey.UpperArmLeft),
                leftForearm = Animator.GetRigPart(RigKey.ForearmLeft),
                leftHand = Animator.GetRigPart(RigKey.HandLeft),
                rightUpperArm = Animator.GetRigPart(RigKey.UpperArmRight),
                rightForearm = Animator.GetRigPart(RigKey.ForearmRight),
                rightHand = Animator.GetRigPart(RigKey.HandRight),
                head = Animator.GetRigPart(RigKey.Head),
                spine = new Transform[]
                {
                    Animator.GetRigPart(RigKey.SpineLower),
                    Animator.GetRigPart(RigKey.SpineMiddle)
                }
            };

            IKImplementor.SetReferences(bipedReferences, bipedReferences.root);
        }

        private void InitializeFootGrounder()
        {
            // The grounder sits on this object, while the IK solver sits on the animator's object.
            FootGrounder = gameObject.GetOrAddComponent<GrounderFBBIK>();
            FootGrounder.solver.layers = LayerMasks.ExceptPlayerVolumeRaycast;
            FootGrounder.solver.maxFootRotationAngle = 45f;
            FootGrounder.solver.quality = Grounding.Quality.Simple;
            FootGrounder.ik = IKImplementor;
            FootGrounder.weight = 1f;

            // The detector is only held in a field and works through the OnPostIK callback it
            // installs, so changing GenerateFootstepEvents after Start has no effect.
            if (GenerateFootstepEvents)
            {
                FootstepDetector = new HumanoidIKFootstepDetector(Animator, FootGrounder);
            }
        }

        /// <summary>
        /// Start must have run, since both components are created there.
        /// </summary>
        public override void ToggleIK(bool active)
        {
            IKImplementor.enabled = active;
            FootGrounder.enabled = active;
        }

        /// <summary>
        /// Weight 1 gives full grounding and 0 leaves the feet as animated, while the components
        /// stay enabled either way.
        /// </summary>
        public override void EnableFootGrounding()
        {
            FootGrounder.weight = 1f;
        }

        public override void DisableFootGrounding()
        {
            FootGrounder.weight = 0f;
        }

        public override void BeginLookAt(GameObject go)
        {
        }

        public override void EndLookAt()
        {
        }

        public override void BeginPlaceHandOn(IKHandTarget target)
        {
            (RigKey key, IKEffector effector, FBIKChain chain, IKMappingLimb mapping) = GetHandComponents(target.Hand == IKHandTarget.Handiness.Left);
            effector.target = target.HandTarget.transform;
            effector.positionWeight = target.HandTargetWeight;
            effector.rotationWeight = target.HandTargetRotationWeight;
            chain.reach = target.Reach;
            chain.push = target.Push;
            chain.pushParent = target.PushParent;
            // Reach is applied without smoothing, while push eases in exponentially.
            chain.reachSmoothing = FBIKChain.Smoothing.None;
            chain.pushSmoothing = FBIKChain.Smoothing.Exponential;
            // The bend goal is optional; without one, the chain's bend constraint keeps its
            // current goal and weight.
            if (target.BendGoal != null && chain.bendConstraint != null)
            {
                chain.bendConstraint.bendGoal = target.BendGoal.transform;
                chain.bendConstraint.weight = target.BendGoalWeight;
            }
            mapping.weight = 1f;
            // Tracking is keyed by hand, so a second target on the same hand replaces the first in
            // ActiveTargets without the first's Disable being called.
            ActiveTargets[key] = target;
        }

        public override void EndPlaceHandOn(IKHandTarget target)
        {
            (RigKey key, IKEffector effector, FBIKChain chain, IKMappingLimb mapping) = GetHandComponents(target.Hand == IKHandTarget.Handiness.Left);
            effector.target = null;
            effector.positionWeight = 0f;
            effector.rotationWeight = 0f;
            chain.reach = 0f;
            chain.push = 0f;
            chain.pushParent = 0f;
            chain.bendConstraint.bendGoal = null;
            chain.bendConstraint.weight = 0f;
            mapping.weight = 0f;
            ActiveTargets.Remove(key);
        }

        /// <summary>
        /// Returns the chosen arm's solver parts together with the rig key used to track the target
        /// in ActiveTargets.
        /// </summary>
        private (RigKey, IKEffector, FBIKChain, IKMappingLimb) GetHandComponents(bool isLeftHand)
        {
            if (isLeftHand)
            {
                return (RigKey.HandLeft, IKImplementor.solver.leftHandEffector, IKImplementor.solver.leftArmChain, IKImplementor.solver.leftArmMapping);
            }
            else
            {
                return (RigKey.HandRight, IKImplementor.solver.rightHandEffector, IKImplementor.solver.rightArmChain, IKImplementor.solver.rightArmMapping);
            }
        }
    }
}
