using IXNOREN.Animation;
using IXNOREN.Input;

namespace IXNOREN.Entities.State.Character {
  /// <summary>
  /// Base class for all character states
  /// </summary>
  public abstract class CharacterState : EntityState {

    // Shared Members --------------------------------------------------------

    protected CharacterStateContext Context { get; private set; } // share variables for states logic
    /// <summary>
    /// Null when the machine is not a CharacterStateMachine.
    /// </summary>
    protected CharacterStateMachine CharacterStateMachine => StateMachine as CharacterStateMachine; // Needed to get the default layer for each state

    protected CharacterEntity CharacterEntity { get; private set; }
    protected CharacterController CharacterController { get; private set; } // driving the mechanics
    protected CharacterAnimator CharacterAnimator { get; private set; } // control the playback

    // Interface Methods -----------------------------------------------------

    public override void SetStateMachine( EntityStateMachine stateMachine ) {
      // The base call must run first because StateMachine is read right after it.
      base.SetStateMachine( stateMachine );

      // Every state of one machine shares this context object, so flags set here are seen by the
      // others.
      Context = ( stateMachine as CharacterStateMachine ).SharedContext;

      // Requires the owning entity to be a CharacterEntity; otherwise the next line throws.
      CharacterEntity = StateMachine.Entity as CharacterEntity;
      CharacterController = CharacterEntity.Controller;
      CharacterAnimator = CharacterEntity.Animator;
    }

    // Member Properties -----------------------------------------------------

    public abstract CharacterStateType StateType { get; }

    // State id for entity, state or action
    public override int StateId => ( int )StateType;

    public override string StateName => StateType.ToString();
  }
}
