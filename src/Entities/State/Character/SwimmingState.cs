/*
 * Character state used while the character moves underwater. On entry it clears vertical velocity,
 * drops any armed stance and raises the armed event, builds the four-direction swim blend on first
 * use, plays it, and turns off foot grounding, which exit turns back on. Each update either drives
 * the blend from the input direction's x and z, or flags an exit once movement stops or the last
 * submersion is more than 0.1 seconds old.
 */
using UnityEngine;
using IXNOREN.Animation;
using IXNOREN.Utils;

namespace IXNOREN.Entities.State.Character {
	public sealed class SwimmingState : CharacterState {
		public override CharacterStateType StateType => CharacterStateType.Swimming;

		private Tracked2DMixedAnimation SwimmingAnimation;

		public override bool IsValidState() => Context.IsMoving && Context.IsSubmerged;
		public override bool CanTransitionTo(int state) => true;
		public override bool CanTransitionFrom(int state) => true;

		public override void OnStateEnter(int previousState) {
			CharacterController.ResetYVelocity();

			if (Context.IsArmed) {
				Context.IsArmed = false;
				GameManager.Instance.Entities.Events.TriggerEntityArmedEvent(Entity.InstanceGuid, false);
			}

			// The blend is built on the first entry and reused on every later entry.
			SwimmingAnimation = SwimmingAnimation ?? CharacterAnimator.Create2DMixedAnimation(new (AnimationKey, Vector2)[] {
				(AnimationKey.SwimmingForward, new Vector2(0, 1)),
				(AnimationKey.SwimmingBackward, new Vector2(0, -1)),
				(AnimationKey.SwimmingLeft, new Vector2(-1, 0)),
				(AnimationKey.SwimmingRight, new Vector2(1, 0))
			});

			CharacterAnimator.Play(SwimmingAnimation, 0.2f, CharacterLayer.Base);
			CharacterAnimator.InverseKinematics?.DisableFootGrounding();
		}

		public override void OnStateExit(int nextState) {
			CharacterAnimator.InverseKinematics?.EnableFootGrounding();
		}

		public override void OnStateUpdate() {
			// The 0.1 second grace keeps brief surfacing from ending the state. With
			// LastSubmergedTime at 5.00, a check at 5.05 stays in the state and a check at 5.11
			// flags an exit.
			if (!Context.IsMoving || Time.time - Context.LastSubmergedTime > 0.1f)
				ShouldStateExit = true;

			// Once the exit is flagged, the blend is no longer updated.
			if (!ShouldStateExit)
				SwimmingAnimation.OnUpdate(Context.InputDirection.xz());
		}
	}
}
