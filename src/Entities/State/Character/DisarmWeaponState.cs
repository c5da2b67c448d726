/*
 * Turns a DisarmWeapon action into a one-shot state. The action records the request frame and the
 * weapon, then asks the state machine to trigger this state, which is only accepted in that same
 * frame while the character is armed. Entering clears the armed flag and broadcasts the change,
 * and the first update asks to exit.
 */
using IXNOREN.Items;
using UnityEngine;

namespace IXNOREN.Entities.State.Character {
  /// <summary>
  /// Entity is currently performing a disarming of a weapon from another entity
  /// </summary>
  public sealed class DisarmWeaponState : CharacterState {

    public override CharacterStateType StateType => CharacterStateType.DisarmWeapon;

    private int DisarmWeaponRequestedFrame = -1;
    private WeaponItem DisarmedWeapon;

    public override bool IsValidState() {
      // The frame match means a request from an earlier frame cannot enter later; the reset value
      // -1 never equals a frame count.
      return DisarmWeaponRequestedFrame == Time.frameCount && Context.IsArmed;
    }

    public override bool CanTransitionTo( int state ) {
      return true; // Allow any state to transition out
    }

    public override bool CanTransitionFrom( int state ) {
      return true;
    }

    public override void OnStateEnter( int previousState ) {
      Context.IsArmed = false;
      GameManager.Instance.Entities.Events.TriggerEntityArmedEvent( Entity.InstanceGuid, false );
    }

    public override void OnStateExit( int nextState ) {
      // Resetting to -1 keeps a stale request from passing IsValidState again.
      DisarmWeaponRequestedFrame = -1;
      DisarmedWeapon = null;
    }

    public override void OnStateUpdate() {
      ShouldStateExit = true; // Exit next frame
    }

    public override bool OnEntityAction( EntityActionType actionType, object data ) {
      bool handled = false;

      switch ( actionType ) {
        case EntityActionType.DisarmWeapon:
        DisarmWeaponRequestedFrame = Time.frameCount;
        DisarmedWeapon = data as WeaponItem;
        handled = StateMachine.TriggerState( StateId );
        break;
      }

      return handled;
    }
  }
}
