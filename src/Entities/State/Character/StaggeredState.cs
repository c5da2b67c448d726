using IXNOREN.Animation;
using UnityEngine;

namespace IXNOREN.Entities.State.Character {
  /// <summary>
  /// Entity is currently staggered (blocking)
  /// </summary>
  public sealed class StaggeredState : CharacterState {

    public override CharacterStateType StateType => CharacterStateType.Staggered;

    /// <summary>
    /// Starts at zero, so only a recorded Stagger request makes this state valid.
    /// </summary>
    private int StaggerRequestedFrame = 0;

    private const float StaggerDuration = 0.5f; // Half a second of being staggered only
    private const float StaggerCooldown = 1.0f; // One second of cooldown before another stagger can happen
    private float LastStaggerTime = 0.0f;

    private TrackedAnimation StaggeredAnimation;

    public override bool IsValidState() {
      if ( StaggerRequestedFrame != Time.frameCount ) {
        return false; // Request needs to happen this frame
      }

      // Measured from the previous stagger's start; within one second a new stagger is refused.
      if ( Time.time - LastStaggerTime <= StaggerCooldown ) {
        return false; // Cool down period..cannot stagger
      }

      // Prevents restarting the stagger while it is still active.
      if ( Context.IsStaggered ) {
        return false; // Do not re-enter this state again
      }

      return true;
    }

    public override bool CanTransitionTo( int state ) { // Transition to these states are allowed
      // Only falling can interrupt a stagger.
      if ( state == ( int )CharacterStateType.Falling ) {
        return true;
      }

      return false;
    }

    public override bool CanTransitionFrom( int state ) { // Transition to this state from any other
      return true;
    }

    public override void OnStateEnter( int previousState ) {
      Context.IsStaggered = true;
      LastStaggerTime = Time.time;
      // Movement is locked on entry and restored on exit, so every exit path unlocks it.
      CharacterController.SetAllowMovement( false );

      StaggeredAnimation = StaggeredAnimation ?? CharacterAnimator.CreateAnimation( AnimationKey.StaggerOneHanded );
      CharacterAnimator.Play( StaggeredAnimation, 0.1f, CharacterStateMachine.GetDefaultLayer() );
    }

    public override void OnStateExit( int nextState ) {
      Context.IsStaggered = false;
      CharacterController.SetAllowMovement( true );
    }

    public override void OnStateUpdate() {
      // Exits once more than half a second has passed since entry.
      ShouldStateExit = Time.time - LastStaggerTime > StaggerDuration;
    }

    public override bool OnEntityAction( EntityActionType actionType, object data ) {
      bool handled = false; // By default, don't handle anything

      switch ( actionType ) {
        case EntityActionType.Stagger: {
          StaggerRequestedFrame = Time.frameCount;
          handled = StateMachine.TriggerState( StateId );
          break;
        }
      }

      return handled;
    }
  }
}
