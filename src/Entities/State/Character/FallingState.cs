using IXNOREN.Animation;
using IXNOREN.Utils;
using UnityEngine;

namespace IXNOREN.Entities.State.Character {

  /// <summary>
  /// Entity is currently not meant to be moving up, not sliding over terrain (fall only, no movement vector)
  /// </summary>
  public sealed class FallingState : CharacterState {

    public override CharacterStateType StateType => CharacterStateType.Falling;

    /// <summary>
    /// Both stay zero while falling and are filled in on exit, so LandingState reads the final
    /// values.
    /// </summary>
    public float FallTime { get; private set; }
    public float FallDistance { get; private set; }

    private TrackedAnimation FallingAnimation;
    private float StartTime;
    private float StartY;

    public override bool IsValidState() {
      if ( Context.IsGrounded || Context.IsSubmerged ) {
        return false;
      }

      if ( Context.MovementDelta.y >= 0.0f ) { // Going up (not in free fall)
        return false; // NOTE: Only considering falling when no vertical movement is happening
      }

      // Requires at least one unit of drop below the last grounded height; for example, 0.6 units
      // of drop keeps this state invalid.
      if ( Context.LastGroundedPosition.y - Entity.transform.position.y < 1f ) {
        return false; // Avoid Falling state getting immediately triggered by rapidly changing between floors / slopes
      }

      return true;
    }

    public override bool CanTransitionTo( int state ) {
      return true;
    }

    public override bool CanTransitionFrom( int state ) { // Transition to this state from any other
      return true;
    }

    public override void OnStateEnter( int previousState ) {
      FallTime = 0.0f;
      FallDistance = 0.0f;
      StartTime = Time.time;
      StartY = Entity.transform.position.y;

      FallingAnimation = FallingAnimation ?? CharacterAnimator.CreateAnimation( AnimationKey.Falling );
      CharacterAnimator.Play( FallingAnimation, 0.2f, CharacterLayer.Base );
    }

    public override void OnStateExit( int nextState ) {
      // Positive when the character ended lower than where the fall started.
      FallTime = Time.time - StartTime;
      FallDistance = StartY - Entity.transform.position.y;
    }

    public override void OnStateUpdate() {
      bool isMovingDown = Context.MovementDelta.y < 0.0f;
      ShouldStateExit = !isMovingDown || Context.IsGrounded || Context.IsSubmerged;
      if ( ShouldStateExit ) {
        // Every exit is routed to Landing, even when stopped by upward movement rather than
        // ground.
        ExitTo = ( int )CharacterStateType.Landing;
      }
    }
  }
}
