using IXNOREN.Animation;
using IXNOREN.Items;
using IXNOREN.Utils;
using UnityEngine;

namespace IXNOREN.Entities.State.Character {
  /// <summary>
  /// Entity is currently performing an equip command
  /// </summary>
  public sealed class EquipState : CharacterState {

    public override CharacterStateType StateType => CharacterStateType.Equipping;

    /// <summary>
    /// Minus one never equals Time.frameCount, so only a recorded Equip request validates this
    /// state.
    /// </summary>
    private int EquipRequestedFrame = -1;

    private TrackedAnimation EquipAnimation;
    /// <summary>
    /// Records that equipping interrupted a block, so the block can resume afterwards.
    /// </summary>
    private bool WasBlocking;

    public override bool IsValidState() {
      return EquipRequestedFrame == Time.frameCount;
    }

    public override bool CanTransitionTo( int state ) {
      return true; // Can transition out to another state
    }

    public override bool CanTransitionFrom( int state ) {
      return true; // Can transition from another state
    }

    public override void OnStateEnter( int previousState ) {
      EquipAnimation = EquipAnimation ?? CharacterAnimator.CreateAnimation( AnimationKey.Equipping, OnEquipAnimationFinished );
      CharacterAnimator.Play( EquipAnimation, 0.2f, CharacterLayer.Arms );

      // This runs after Play so the animation starts regardless of where the state was entered
      // from.
      HandleEnterFromBlocking( previousState );
    }

    public override void OnStateExit( int nextState ) {
      CharacterAnimator.Stop( EquipAnimation );

      HandleExitToBlocking();
    }

    private void OnEquipAnimationFinished( TrackedAnimation finishedAnimation ) {
      ShouldStateExit = true; // Exit in next update
    }

    public override void OnStateUpdate() {
      // The animation is created on entry, so this guard only fires if that creation returned
      // null.
      if ( EquipAnimation == null ) { // In case animation was not played at all
        ShouldStateExit = true; // Exit in next frame
      }
    }

    public override bool OnEntityAction( EntityActionType actionType, object data ) {
      bool handled = false;

      switch ( actionType ) {
        case EntityActionType.Equip: {
          EquipRequestedFrame = Time.frameCount;
          handled = StateMachine.TriggerState( StateId );
          break;
        }
        case EntityActionType.BlockEnd: {
          // A block released during equipping must not come back when equipping ends.
          WasBlocking = false;
          break;
        }
      }

      return handled;
    }

    // Make sure to re-enter blocking state when transition out of blocking action
    private void HandleEnterFromBlocking( int previousState ) {
      if ( previousState == ( int )CharacterStateType.Blocking ) {
        WasBlocking = true;
      }
    }

    private void HandleExitToBlocking() {
      if ( WasBlocking ) {
        WasBlocking = false;
        // Only the flag is restored; BlockingState becomes valid again through its own
        // IsValidState.
        Context.IsBlocking = true;
      }
    }
  }
}
