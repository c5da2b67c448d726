using IXNOREN.Animation;
using UnityEngine;

namespace IXNOREN.Entities.State.Character {
  /// <summary>
  /// Entity is currently performing an idle action we need to be mindful about
  /// - Right after completing a transition from a layerd state
  /// - Entity was idle for some time
  /// - Conditions to transition to this state: Do not need to be checked, this state is our default state
  /// </summary>
  public sealed class IdleState : CharacterState {

    public override CharacterStateType StateType => CharacterStateType.Idle;

    private Tracked1DMixedAnimation IdleAnimation;

    /// <summary>
    /// These values double as the positions of the idle blend entries.
    /// </summary>
    private static class IdleTypes {
      public const float Standing = 0.0f;
      public const float Swimming = 1.0f;
      public const float ArmedOneHanded = 2.0f;
      public const float ArmedTwoHanded = 3.0f;
    }

    public override bool IsValidState() {
      // Always valid, so idle serves as the fallback state.
      return true; // Always valid
    }

    public override bool CanTransitionTo( int state ) {
      return true; // Can transition to any state
    }

    public override bool CanTransitionFrom( int state ) { // Transition to this state from any other
      return true;
    }

    public override void OnStateEnter( int previousState ) {
      Context.IsBaseIdle = true;
      // Clears any refresh request left over, since entry already plays the animation.
      Context.ShouldRefreshBaseIdle = false;
      PlayIdleAnimation();
    }

    public override void OnStateExit( int nextState ) {
      Context.IsBaseIdle = false;
      Context.ShouldRefreshBaseIdle = false;
    }

    public override void OnStateUpdate() {
      if ( Context.ShouldRefreshBaseIdle ) {
        Context.ShouldRefreshBaseIdle = false;
        PlayIdleAnimation();
      }

      IdleAnimation.OnUpdate( GetIdleType() );
      // Exits every update so the state machine can pick a more specific state; idle is re-entered
      // when nothing else is valid.
      ShouldStateExit = true; // Exit on next update as the animation will handle blending / continuing on its own
    }

    // This state currently handles all idle types
    private float GetIdleType() {
      // Counts as swimming only within 0.1 seconds of last being submerged and while not grounded.
      if ( Time.time - Context.LastSubmergedTime < 0.1f && !Context.IsGrounded ) {
        return IdleTypes.Swimming;
      } else if ( Context.IsArmed ) {
        // Every armed character gets the one-handed idle; the two-handed entry is not selected
        // here.
        return IdleTypes.ArmedOneHanded;
      }

      return IdleTypes.Standing;
    }

    private void PlayIdleAnimation() {
      IdleAnimation = IdleAnimation ?? CharacterAnimator.Create1DMixedAnimation( new[] { (AnimationKey.StandingIdle, IdleTypes.Standing),
                                                                                         (AnimationKey.SwimmingIdle, IdleTypes.Swimming),
                                                                                         (AnimationKey.IdleArmedOneHanded, IdleTypes.ArmedOneHanded),
                                                                                         (AnimationKey.IdleArmedTwoHanded, IdleTypes.ArmedTwoHanded) } );
      CharacterAnimator.Play( IdleAnimation, 0.2f, CharacterLayer.Base );
    }
  }
}
