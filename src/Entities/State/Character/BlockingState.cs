using IXNOREN.Animation;
using IXNOREN.Entities.Combat;
using IXNOREN.Items;
using IXNOREN.Utils;
using UnityEngine;

namespace IXNOREN.Entities.State.Character {
  /// <summary>
  /// Entity is currently performing a blocking
  /// Conditions to transition to this state:
  /// - Blocking action is triggered
  /// - Conditions to transition out to other states
  ///
  /// Note: Entity is elegible for this state even just being in blocking stance (here) and
  ///       not necessarily in continuous blocking action, but performing shorter
  ///       but separate 'Blocking' actions pseudo continously (maybe with blended animations)
  /// </summary>
  public sealed class BlockingState : CharacterState {

    /// <summary>
    /// Both blends are created on first entry and reused after; their positions 0 to 3 match the
    /// order unarmed, shield, one-handed weapon, two-handed weapon.
    /// </summary>
    private Tracked1DMixedAnimation BlockingAnimation;
    private Tracked1DMixedAnimation BlockHitAnimation;

    // Interface Methods -----------------------------------------------------

    public override CharacterStateType StateType => CharacterStateType.Blocking;

    /// <summary>
    /// Attacking overrides blocking, so a block held during an attack does not make this state
    /// valid.
    /// </summary>
    public override bool IsValidState() {
      return Context.IsBlocking && !Context.IsAttacking;
    }

    public override bool CanTransitionTo( int state ) {
      return true; // Allow any state to transition out of blocking
    }

    public override bool CanTransitionFrom( int state ) {
      return true;
    }

    public override void OnStateEnter( int previousState ) {
      UpdateBlockingStyle();
      UpdateBlockingAnimation();
    }

    public override void OnStateExit( int nextState ) {
      CharacterAnimator.Stop( BlockingAnimation );
      // Leaving for any state drops the block flag; EquipState restores it on its own exit when it
      // was entered from here.
      Context.IsBlocking = false;
    }

    public override void OnStateUpdate() {
      ShouldStateExit = !Context.IsBlocking;
    }

    /// <summary>
    /// BlockStart sets the flag before triggering so IsValidState passes for this request.
    /// </summary>
    public override bool OnEntityAction( EntityActionType actionType, object data ) {
      bool handled = false;

      switch ( actionType ) {
        case EntityActionType.BlockStart: {
          Context.IsBlocking = true;
          handled = StateMachine.TriggerState( StateId );
          break;
        }
        case EntityActionType.BlockEnd: {
          Context.IsBlocking = false;
          Context.BlockingStyle = BlockingStyle.None;
          // BlockEnd is reported as unhandled so other states, such as EquipState, also see it.
          handled = false;
          break;
        }
      }

      return handled;
    }

    public override void OnEntityStatModified( StatModificationDescriptor modifier, float adjustedAmount ) {
      if ( modifier.Stat == StatType.Health && modifier.WasBlocked ) {
        // The hit reaction plays on the base layer while the held block stays on the arms layer.
        CharacterAnimator.Play( BlockHitAnimation, 0.2f, CharacterLayer.Base );
        // The blend position is the style value minus one, so the style enum is assumed to start
        // one above the first blend entry, with None below it.
        BlockHitAnimation.OnUpdate( (float)Context.BlockingStyle - 1f );
      }
    }

    /// <summary>
    /// A shield takes priority over a weapon; a weapon always maps to the one-handed style, so the
    /// two-handed blend entry is not selected here.
    /// </summary>
    private void UpdateBlockingStyle() {
      var currentWeapon = CharacterEntity.Inventory.PaperDoll.GetEquippedWeapon();
      if ( CharacterEntity.Inventory.PaperDoll.GetEquippedShield() != null ) {
        Context.BlockingStyle = BlockingStyle.Shield;
      } else if ( currentWeapon != null ) {
        Context.BlockingStyle = BlockingStyle.Weapon1H;
      } else {
        Context.BlockingStyle = BlockingStyle.Unarmed;
      }
    }

    private void UpdateBlockingAnimation() {
      BlockingAnimation = BlockingAnimation ?? CharacterAnimator.Create1DMixedAnimation( new[] { (AnimationKey.BlockUnarmed, 0.0f),
                                                                                                 (AnimationKey.BlockOneHandedShield, 1.0f),
                                                                                                 (AnimationKey.BlockOneHandedWeapon, 2.0f),
                                                                                                 (AnimationKey.BlockTwoHandedWeapon, 3.0f) } );
      BlockHitAnimation = BlockHitAnimation ?? CharacterAnimator.Create1DMixedAnimation( new[] { (AnimationKey.BlockUnarmedHit, 0.0f),
                                                                                                 (AnimationKey.BlockOneHandedShieldHit, 1.0f),
                                                                                                 (AnimationKey.BlockOneHandedWeaponHit, 2.0f),
                                                                                                 (AnimationKey.BlockTwoHandedWeaponHit, 3.0f) }, OnBlockHitAnimationDone );
      CharacterAnimator.Play( BlockingAnimation, 0.2f, CharacterLayer.Arms );
      BlockingAnimation.OnUpdate( (float)Context.BlockingStyle - 1f );
    }

    private void OnBlockHitAnimationDone( TrackedAnimation finishedAnimation ) {
      // A hit finishing after the block was released only needs the base idle refresh below.
      if ( !Context.IsBlocking && !Context.IsBaseIdle ) {
        return;
      }

      // Note: We need to re-enter the base idle state when base layer ended
      if ( Context.IsBaseIdle ) { // NOTE: Base idle is independent of layers / the animator
        Context.ShouldRefreshBaseIdle = true;
      }
    }
  }
}
