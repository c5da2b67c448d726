using UnityEngine;

namespace IXNOREN.Entities.State.Character {
  /// <summary>
  /// Entity is currently being dazed / knocked back / staggered by an attack
  /// </summary>
  public sealed class DazedState : CharacterState {

    public override CharacterStateType StateType => CharacterStateType.Dazed;

    /// <summary>
    /// Starts at zero, so this state can only become valid after a Daze action has recorded a
    /// frame.
    /// </summary>
    private int DazeRequestedFrame = 0;

    public override bool IsValidState() {
      // Valid only in the same frame the Daze action was received.
      return DazeRequestedFrame == Time.frameCount;
    }

    /// <summary>
    /// Neither direction is allowed, so this state never hands over through the usual transition
    /// checks.
    /// </summary>
    public override bool CanTransitionTo( int state ) {
      return false; // Need to complete the whole animation and effect of being dazed
    }

    public override bool CanTransitionFrom( int state ) {
      return false; // Same
    }

    public override void OnStateEnter( int previousState ) { }

    public override void OnStateExit( int nextState ) { }

    public override void OnStateUpdate() { }

    public override bool OnEntityAction( EntityActionType actionType, object data ) {
      bool handled = false;

      switch ( actionType ) {
        case EntityActionType.Daze: {
          DazeRequestedFrame = Time.frameCount;
          handled = StateMachine.TriggerState( StateId );
          break;
        }
      }

      return handled;
    }
  }
}
