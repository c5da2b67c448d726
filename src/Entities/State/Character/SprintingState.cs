/*
 * Drives the sprinting state, which is valid only while moving, grounded, sprinting and not
 * submerged. Each update first charges stamina, which can switch sprinting off through the
 * controller. It then combines IsValidState with a short grounded grace period to decide whether
 * to exit, and only when staying steers a three-way directional blend from input. Footstep
 * detection runs only without inverse kinematics.
 */
using IXNOREN.Animation;
using IXNOREN.Utils;
using UnityEngine;

namespace IXNOREN.Entities.State.Character {

  /// <summary>
  /// Entity is currently moving on the ground and sprinting
  ///
  /// Conditions to transition to this state:
  /// - Sprint condition is enabled (by user)
  /// - Entity is moving
  /// - Entity is on the ground
  /// - Entity is not submerged
  /// </summary>
  public sealed class SprintingState : CharacterState {

    public override CharacterStateType StateType => CharacterStateType.Sprinting;

    private Tracked2DMixedAnimation SprintingAnimation;
    private FootstepDetector Footsteps;

    public override bool IsValidState() {
      return Context.IsMoving && Context.IsGrounded && Context.IsSprinting && !Context.IsSubmerged;
    }

    public override bool CanTransitionTo( int state ) {
      return true;
    }

    public override bool CanTransitionFrom( int state ) {
      return true;
    }

    public override void OnStateEnter( int previousState ) {
      if ( CharacterAnimator.InverseKinematics == null ) {
        Footsteps = Footsteps ?? new FootstepDetector( CharacterAnimator );
        Footsteps.Reset();
      }

      PlayAnimations();
    }

    public override void OnStateExit( int nextState ) { }

    public override void OnStateUpdate() {
      UpdateBasedOnStamina();

      DetermineIfShouldExit();
      if ( !ShouldStateExit ) {
        Vector2 directionXZ = Context.InputDirection.xz();

        UpdateAnimations( directionXZ );

        Footsteps?.OnUpdate();
      }
    }

    private void UpdateBasedOnStamina() {
      // Characters without a stamina stat skip both the drain and the stamina cutoff.
      if ( CharacterEntity.Stats.HasStat( StatType.Stamina ) ) {
        var staminaStat = CharacterEntity.Stats.GetStatValue( StatType.Stamina );
        // The drain is 1 per second and applies only in combat, e.g. a deltaTime of 0.02 enqueues
        // -0.02. Because staminaStat was read before this call, it does not include this drain.
        if ( Context.IsInCombat ) {
          CharacterEntity.Stats.EnqueueModification( new StatModificationDescriptor() {
            Stat = StatType.Stamina,
            Amount = -1.0f * Time.deltaTime, // Current - 1 * Time Elapsed
            SourceEntity = CharacterEntity.InstanceGuid,
            TargetEntity = CharacterEntity.InstanceGuid
          } );
        }
        // When Item1 of the stamina value is at or below zero, the controller is asked to stop
        // sprinting; this runs before the exit check in OnStateUpdate.
        if ( staminaStat.Item1 <= 0.0f ) {
          CharacterController.SetIsSprinting( false ); // Stop sprinting
        }
      }
    }

    private void DetermineIfShouldExit() {
      if ( Time.time - Context.LastGroundedTime > 0.1f ) { // Give it a little time to allow jumping (which is not grounded)
        ShouldStateExit = true;
        return;
      }

      // Reusing IsValidState keeps the entry and stay conditions identical.
      ShouldStateExit = !IsValidState();
    }

    private void PlayAnimations() {
      // There is no backward key, and unlike running the x component is never mirrored, so the
      // input direction is passed on as read.
      SprintingAnimation = SprintingAnimation ?? CharacterAnimator.Create2DMixedAnimation( new[] { (AnimationKey.SprintingForward, tilesInDirection:new Vector2( 0.0f, 1.0f ) ), // Front
                                                                                                   (AnimationKey.SprintingLeft, tilesInDirection:new Vector2( -1.0f, 0.0f ) ), // Left
                                                                                                   (AnimationKey.SprintingRight, tilesInDirection:new Vector2( 1.0f, 0.0f ) ) } ); // Right
      CharacterAnimator.Play( SprintingAnimation, 0.2f, CharacterLayer.Base );
    }

    private void UpdateAnimations( Vector2 directionXZ ) {
      SprintingAnimation.OnUpdate( directionXZ );
    }
  }
}
