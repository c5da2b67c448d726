/*
 * Character state for walking on the ground when not running or submerged. On first use, entry
 * builds three blends: a four-direction walk, a one-handed armed variant of it, and a one-axis
 * strafe. It then plays the armed or unarmed walk. Each update checks the exit conditions, feeds
 * the input direction to both walk blends, and plays and drives the strafe blend while a target
 * lock is held, stopping it when the lock ends. When the animator has no inverse kinematics, a
 * footstep detector is created and updated instead.
 */
using UnityEngine;
using IXNOREN.Animation;
using IXNOREN.Utils;

namespace IXNOREN.Entities.State.Character {
	public sealed class WalkingState : CharacterState {
		public override CharacterStateType StateType => CharacterStateType.Walking;

		private Tracked2DMixedAnimation WalkingAnimation;
		private Tracked2DMixedAnimation WalkingArmed1HAnimation;
		private Tracked1DMixedAnimation StrafingAnimation;

		private FootstepDetector Footsteps;

		public override bool IsValidState() => Context.IsMoving && Context.IsGrounded && !Context.IsRunning && !Context.IsSubmerged;
		public override bool CanTransitionTo(int state) => true;
		public override bool CanTransitionFrom(int state) => true;

		public override void OnStateEnter(int previousState) {
			// The footstep detector is used only without inverse kinematics. Otherwise Footsteps
			// stays null and the update call below does nothing. It is reset on every entry.
			if (CharacterAnimator.InverseKinematics == null) {
				Footsteps = Footsteps ?? new FootstepDetector(CharacterAnimator);
				Footsteps.Reset();
			}

			PlayAnimations();
		}

		public override void OnStateExit(int nextState) {
			// No implementation needed
		}

		public override void OnStateUpdate() {
			DetermineIfShouldExit();
			if (!ShouldStateExit) {
				Vector2 xzDirection = Context.InputDirection.xz();
				// x is mirrored when moving backward, so (0.5, -1) becomes (-0.5, -1).
				if (Context.IsMovingBackward)
					xzDirection.x *= -1;

				UpdateAnimations(xzDirection);
				Footsteps?.OnUpdate();
			}
		}

		
		private void DetermineIfShouldExit() {
			// Losing the ground for more than 0.1 seconds always exits, whatever the other
			// conditions say.
			if (Time.time - Context.LastGroundedTime > 0.1f) {
				ShouldStateExit = true;
				return;
			}

			ShouldStateExit = !Context.IsMoving || Context.IsRunning || Context.IsSubmerged;
		}

		private void PlayAnimations() {
			WalkingAnimation = WalkingAnimation ?? CharacterAnimator.Create2DMixedAnimation(new (AnimationKey, Vector2)[] {
				(AnimationKey.WalkingForward, new Vector2(0, 1)),
				(AnimationKey.WalkingBackward, new Vector2(0, -1)),
				(AnimationKey.WalkingLeft, new Vector2(-1, 0)),
				(AnimationKey.WalkingRight, new Vector2(1, 0))
			});

			WalkingArmed1HAnimation = WalkingArmed1HAnimation ?? CharacterAnimator.Create2DMixedAnimation(new (AnimationKey, Vector2)[] {
				(AnimationKey.WalkingForwardArmed1H, new Vector2(0, 1)),
				(AnimationKey.WalkingBackwardArmed1H, new Vector2(0, -1)),
				(AnimationKey.WalkingLeftArmed1H, new Vector2(-1, 0)),
				(AnimationKey.WalkingRightArmed1H, new Vector2(1, 0))
			});

			StrafingAnimation = StrafingAnimation ?? CharacterAnimator.Create1DMixedAnimation(new (AnimationKey, float)[] {
				(AnimationKey.StrafeLeft, -1),
				(AnimationKey.WalkingForward, 0),
				(AnimationKey.StrafeRight, 1)
			});

			// IsArmed is read only on entry, so the walk chosen here plays for the whole time the
			// character is in this state.
			if (Context.IsArmed)
				CharacterAnimator.Play(WalkingArmed1HAnimation, 0.2f, CharacterLayer.Base);
			else
				CharacterAnimator.Play(WalkingAnimation, 0.2f, CharacterLayer.Base);
		}
	
		private void UpdateAnimations(Vector2 directionXZ) {
			// Both walk blends are updated whichever of them is playing.
			WalkingAnimation.OnUpdate(directionXZ);
			WalkingArmed1HAnimation.OnUpdate(directionXZ);

			if (Context.HasTargetLock) {
				// The IsPlaying check starts the strafe blend once, with a 0.1 second fade,
				// instead of restarting it every frame.
				if (!StrafingAnimation.IsPlaying)
					CharacterAnimator.Play(StrafingAnimation, 0.1f, CharacterLayer.Base);

				// Only x drives the strafe: -1 strafes left, 0 walks forward and 1 strafes right.
				StrafingAnimation.OnUpdate(directionXZ.x);
			}
			else {
				if (StrafingAnimation.IsPlaying)
					CharacterAnimator.Stop(StrafingAnimation);
			}
		}
	}
}
