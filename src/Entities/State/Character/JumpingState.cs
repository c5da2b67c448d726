using IXNOREN.Animation;
using UnityEngine;

namespace IXNOREN.Entities.State.Character {

  /// <summary>
  /// Entity is currently performing a jump
  ///
  /// Conditions to transition to this state:
  /// - Grounded (No submerged action so far)
  /// - Jump action was triggered
  /// </summary>
  public sealed class JumpingState : CharacterState {

    public override CharacterStateType StateType => CharacterStateType.Jumping;

    private int JumpRequestedFrame = -1;

    private float LastJumpTime;
    private bool IsJumpFalling;
    private float JumpFallStartTime;

    private TrackedAnimation JumpStartAnimation;
    private TrackedAnimation JumpMidAirAnimation;

    public override bool IsValidState() {
      if ( !Context.IsGrounded || Context.IsSubmerged ) {
        return false; // Can only jump when on land (not falling or submerged)
      }

      // The request is only honoured in the frame it was made.
      if ( JumpRequestedFrame != Time.frameCount ) { // NOTE: This will be limited to FPS - controlled by animation hopefully
        return false;
      }

      // With a JumpDelay of 0.5, a jump 0.4 seconds after the last one is refused.
      if ( Time.time - LastJumpTime <= CharacterController.JumpDelay ) { // Cooldown to avoid state toggling between jump / falling
        return false;
      }

      return true;
    }

    public override bool CanTransitionTo( int state ) {
      // Only Falling and Landing can interrupt a jump.
      return state == ( int )CharacterStateType.Falling
          || state == ( int )CharacterStateType.Landing;
    }

    public override bool CanTransitionFrom( int state ) {
      return true;
    }

    public override void OnStateEnter( int previousState ) {
      Context.IsJumping = true;
      LastJumpTime = Time.time;
      IsJumpFalling = false;

      ExitTo = -1;

      JumpStartAnimation = JumpStartAnimation ?? CharacterAnimator.CreateAnimation( AnimationKey.JumpStart );
      JumpMidAirAnimation = JumpMidAirAnimation ?? CharacterAnimator.CreateAnimation( AnimationKey.JumpMidAir );

      // Requests the physical jump from the controller, separate from playing the animation.
      CharacterController.SetShouldJump();
      CharacterAnimator.Play( JumpStartAnimation, 0.1f, CharacterLayer.Base );
    }

    public override void OnStateExit( int nextState ) {
      Context.IsJumping = false;
      JumpRequestedFrame = -1;
    }

    public override void OnStateUpdate() {
      // For the first 0.1 seconds the character may still be grounded, so neither falling nor
      // landing is checked yet.
      if ( Time.time - StateEnterTime < 0.1f ) {
        return; // Wait a little bit after jumping until we determine whether we continue to jump or switch to falling
      }

      if ( IsJumpFalling ) {
        // After 0.75 seconds of descent the jump hands over to Falling.
        if ( Time.time - JumpFallStartTime > 0.75f ) {
          ShouldStateExit = true;
          ExitTo = ( int )CharacterStateType.Falling;
        }
      } else if ( Context.MovementDelta.y <= 0.0f ) {
        IsJumpFalling = true;
        JumpFallStartTime = Time.time;
        CharacterAnimator.Play( JumpMidAirAnimation, 0.2f, CharacterLayer.Base );
      }

      // A Falling exit set above is not overwritten by the landing check.
      if ( !ShouldStateExit ) {
        ShouldStateExit = Context.IsGrounded || Context.IsSubmerged; // We touched ground right away and did not jump at all
        if ( ShouldStateExit ) {
          ExitTo = ( int )CharacterStateType.Landing;
        }
      }
    }

    public override bool OnEntityAction( EntityActionType actionType, object data ) {
      bool handled = false;

      switch ( actionType ) {
        case EntityActionType.Jump: {
          JumpRequestedFrame = Time.frameCount;
          handled = StateMachine.TriggerState( StateId );
          break;
        }
      }

      return handled;
    }
  }
}
