using IXNOREN.Animation;
using IXNOREN.Utils;
using UnityEngine;

namespace IXNOREN.Entities.State.Character {
  /// <summary>
  /// Entity just landed on the ground when coming from a jump or falling
  /// </summary>
  public sealed class LandingState : CharacterState {
    public override CharacterStateType StateType => CharacterStateType.Landing;

    private TrackedAnimation LandingAnimation;

    public override bool IsValidState() {
      return true;
    }

    public override bool CanTransitionTo( int state ) {
      return true;
    }

    public override bool CanTransitionFrom( int state ) {
      // Only jumps and falls can lead to landing; any other transition is refused.
      return state == ( int )CharacterStateType.Jumping || state == ( int )CharacterStateType.Falling; // Enter only from Jump or Fall state
    }

    public override void OnStateEnter( int previousState ) {
      LandingAnimation = LandingAnimation ?? CharacterAnimator.CreateAnimation( AnimationKey.Landing );
      CharacterAnimator.Play( LandingAnimation, 0.2f, CharacterLayer.Base );

      float fallTime = 0.0f;
      float fallDistance = 0.0f;

      // The fall values come only from a FallingState; a jump landing reports zeros and deals no
      // damage.
      if ( StateMachine.PreviousState is FallingState fallingState ) {
        fallTime = fallingState.FallTime;
        fallDistance = fallingState.FallDistance;

        ApplyFallDamage( fallingState.FallTime );
      }

      GameManager.Instance.Entities.Events.TriggerCharacterLandedEvent( Entity.InstanceGuid, CharacterEntity.transform.position, fallTime, fallDistance );
    }

    public override void OnStateExit( int nextState ) { }

    public override void OnStateUpdate() {
      ShouldStateExit = true;
    }

    private void ApplyFallDamage( float fallTime ) {
      if ( Context.IsSubmerged ) { // No fall damage when landing in water
        return;
      }

      // [0,1] range, reached when fall time is >= ~3.3s
      float fallDamagePercent = Mathf.Clamp01( Mathf.Floor( fallTime * 3.0f ) * 0.1f ); // In 0.1f steps per third of a second

      // Zero percent enqueues nothing.
      if ( fallDamagePercent > 0.0f ) {
        // NOTE: Using this approach and stat system to handle fall damage for now, but feels a bit strange
        Entity.Stats.EnqueueModification( new StatModificationDescriptor() {
          Stat = StatType.Health,
          DamageType = DamageType.Fall,
          AmountPercentBase = -fallDamagePercent,
          SourceEntity = Entity.InstanceGuid,
          TargetEntity = Entity.InstanceGuid,
          Point = Entity.transform.position,
          Normal = Vector3.up
        } );
      }
    }
  }
}
