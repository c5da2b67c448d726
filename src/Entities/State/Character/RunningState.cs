/*
 * Drives ground running animation. The state is valid only while moving, grounded, running, not
 * sprinting and not submerged. Each update first decides whether to exit, and only when staying
 * steers the blend animations by input direction. Animations are created lazily on the first entry
 * and reused after that. The armed or unarmed running blend is chosen once on entry, while a
 * strafing blend is started or stopped on each update depending on target lock. A footstep
 * detector is used only when the animator has no inverse kinematics.
 */
using IXNOREN.Animation;
using IXNOREN.Utils;
using UnityEngine;

namespace IXNOREN.Entities.State.Character {

  /// <summary>
  /// Entity is currently moving on the ground and running
  ///
  /// Conditions to transition to this state:
  /// - Running condition is enabled (by user)
  /// - Sprint condition is disabled
  /// - Entity is moving
  /// - Entity is on the ground
  /// - Entity is not submerged
  /// </summary>
  public sealed class RunningState : CharacterState {

    public override CharacterStateType StateType => CharacterStateType.Running;

    private Tracked2DMixedAnimation RunningAnimation;
    private Tracked2DMixedAnimation RunningArmed1HAnimation;
    private Tracked1DMixedAnimation StrafingAnimation;
    private FootstepDetector Footsteps;

    public override bool IsValidState() {
      return Context.IsMoving && Context.IsGrounded && Context.IsRunning && !Context.IsSprinting && !Context.IsSubmerged;
    }

    public override bool CanTransitionTo( int state ) {
      return true;
    }

    public override bool CanTransitionFrom( int state ) {
      return true;
    }

    public override void OnStateEnter( int previousState ) {
      // When inverse kinematics exists, Footsteps stays null and the later Footsteps?.OnUpdate
      // call is skipped; otherwise the detector is kept across entries and reset on each one.
      if ( CharacterAnimator.InverseKinematics == null ) {
        Footsteps = Footsteps ?? new FootstepDetector( CharacterAnimator );
        Footsteps.Reset();
      }

      PlayAnimations();
    }

    public override void OnStateExit( int nextState ) { }

    public override void OnStateUpdate() {
      DetermineIfShouldExit();
      if ( !ShouldStateExit ) {
        Vector2 directionXZ = Context.InputDirection.xz();
        // Moving backward flips the sideways component, e.g. input (0.5, -1) becomes (-0.5, -1),
        // so the lateral blend is mirrored while running backward.
        if ( Context.IsMovingBackward ) {
          directionXZ.x *= -1.0f;
        }

        UpdateAnimations( directionXZ );

        Footsteps?.OnUpdate();
      }
    }

    private void DetermineIfShouldExit() {
      // This is a grace period: a gap of more than 0.1 s since last grounded exits and skips the
      // other checks, e.g. grounded at 2.00 s and now at 2.15 s exits.
      if ( Time.time - Context.LastGroundedTime > 0.1f ) { // Give it a little time to allow jumping (which is not grounded)
        ShouldStateExit = true;
        return;
      }

      ShouldStateExit = !Context.IsMoving || !Context.IsRunning || Context.IsSprinting || Context.IsSubmerged;
    }

    private void PlayAnimations() {
      RunningAnimation = RunningAnimation ?? CharacterAnimator.Create2DMixedAnimation( new[] { (AnimationKey.RunningForward, tilesInDirection:new Vector2( 0.0f, 1.0f)), // Front
                                                                                               (AnimationKey.RunningBackward, tilesInDirection:new Vector2( 0.0f, -1.0f ) ), // Behind
                                                                                               (AnimationKey.RunningLeft, tilesInDirection:new Vector2( -1.0f, 0.0f ) ), // Left
                                                                                               (AnimationKey.RunningRight, tilesInDirection:new Vector2( 1.0f, 0.0f ) ) } ); // Right


      RunningArmed1HAnimation = RunningArmed1HAnimation ?? CharacterAnimator.Create2DMixedAnimation( new[] { (AnimationKey.RunningForwardArmed1H, tilesInDirection:new Vector2( 0.0f, 1.0f ) ),
                                                                                                             (AnimationKey.RunningBackwardArmed1H, tilesInDirection:new Vector2( 0.0f, -1.0f ) ),
                                                                                                             (AnimationKey.RunningLeftArmed1H, tilesInDirection:new Vector2( -1.0f, 0.0f ) ),
                                                                                                             (AnimationKey.RunningRightArmed1H, tilesInDirection:new Vector2( 1.0f, 0.0f ) ) } );
      StrafingAnimation = StrafingAnimation ?? CharacterAnimator.Create1DMixedAnimation( new[] { (AnimationKey.StrafeLeft, -1.0f),
                                                                                                 (AnimationKey.WalkingForward, 0.0f),
                                                                                                 (AnimationKey.StrafeRight, 1.0f) } );

      // IsArmed is read only here, so arming or disarming mid-run keeps the blend chosen on entry
      // until the state is entered again.
      if ( Context.IsArmed ) {
        CharacterAnimator.Play( RunningArmed1HAnimation, 0.2f, CharacterLayer.Base );
      } else {
        CharacterAnimator.Play( RunningAnimation, 0.2f, CharacterLayer.Base );
      }
    }

    private void UpdateAnimations( Vector2 directionXZ ) {
      // Both running blends receive the direction even though only one was played, so the other
      // one's parameter stays current.
      RunningAnimation.OnUpdate( directionXZ );
      RunningArmed1HAnimation.OnUpdate( directionXZ );

      // With a target lock, the strafe blend is played on the base layer and driven only by the
      // sideways value against its -1, 0 and 1 keys; without a lock it is stopped if it is
      // playing.
      if ( Context.HasTargetLock ) {
        if ( !StrafingAnimation.IsPlaying ) {
          CharacterAnimator.Play( StrafingAnimation, 0.1f, CharacterLayer.Base );
        }
        StrafingAnimation.OnUpdate( directionXZ.x );
      } else if ( StrafingAnimation.IsPlaying ) {
        CharacterAnimator.Stop( StrafingAnimation );
      }
    }
  }
}
