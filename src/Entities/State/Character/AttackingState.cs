/*
 * Plays a one-handed slash, entered only in the frame an Attack action asks for it and only while
 * the character is grounded and not already attacking. Entry flags the context as attacking, plays
 * the animation on the arms layer (and on the base layer if the legs are idle) and raises begin
 * events. The state lasts until the animation calls back. Exit stops the animation and raises end
 * events, and if the state was entered from Blocking it gives the blocking flag back.
 */
using IXNOREN.Animation;
using UnityEngine;
using IXNOREN.Items;

namespace IXNOREN.Entities.State.Character
{
    public sealed class AttackingState : CharacterState
    {
        /// <summary>
        /// Frame of the latest Attack action. It stays -1 until one arrives, so the state cannot be
        /// valid before then.
        /// </summary>
        private int AttackRequestedFrame = -1;

        private TrackedAnimation AttackAnimation;

        /// <summary>
        /// Set when the state is entered from Blocking and cleared by a BlockEnd action, so
        /// releasing block during a swing leaves blocking off after the swing.
        /// </summary>
        private bool WasBlocking;

        public override CharacterStateType StateType
        {
            get { return CharacterStateType.Attacking; }
        }

        public override bool IsValidState()
        {
            return Context.IsGrounded && Context.IsAttacking == false && AttackRequestedFrame == Time.frameCount;
        }

        public override bool CanTransitionTo(int state)
        {
            return true;
        }

        public override bool CanTransitionFrom(int state)
        {
            return true;
        }

        public override void OnStateEnter(int previousState)
        {
            Context.IsAttacking = true;

            // The animation is created once and reused on later attacks; its finish callback ends
            // the state, as does its weight dropping to zero when another animation on its layer
            // (a stagger) stops it before it can finish.
            AttackAnimation = AttackAnimation ?? CharacterAnimator.CreateAnimation(AnimationKey.AttackOneHandedSlash, OnAttackAnimationFinished, OnAttackAnimationFinished);
            CharacterAnimator.Play(AttackAnimation, layer: CharacterLayer.Arms);

            // The swing drives the base layer too only when the legs have nothing else to play.
            if (Context.IsBaseIdle)
            {
                CharacterAnimator.Play(AttackAnimation, layer: CharacterLayer.Base);
            }

            GameManager.Instance.Entities.Events.TriggerEntityAttackBeginEvent(Entity.InstanceGuid);
            AnimationEvents.TriggerAttackSwingAnimationBeginEvent(Entity.InstanceGuid);

            HandleEnterFromBlocking(previousState);
        }

        public override void OnStateExit(int previousState)
        {
            CharacterAnimator.Stop(AttackAnimation);
            Context.IsAttacking = false;

            if (Context.IsBaseIdle)
            {
                // Required to refresh bump-idle animation...
                Context.ShouldRefreshBaseIdle = true;
            }

            GameManager.Instance.Entities.Events.TriggerEntityAttackEndEvent(Entity.InstanceGuid);
            AnimationEvents.TriggerAttackSwingAnimationEndEvent(Entity.InstanceGuid);

            HandleExitToBlocking();
        }

        /// <summary>
        /// Nothing here sets ShouldStateExit, so the animation callbacks are the state's only way
        /// out.
        /// </summary>
        public override void OnStateUpdate()
        {
        }

        public override bool OnEntityAction(EntityActionType actionType, object data)
        {
            if (actionType == EntityActionType.Attack)
            {
                AttackRequestedFrame = Time.frameCount;

                return StateMachine.TriggerState(StateId);
            }

            // BlockEnd is checked even when this state is not current, because every state
            // receives every action.
            if (actionType == EntityActionType.BlockEnd)
            {
                WasBlocking = false;
            }

            return false;
        }

        private void OnAttackAnimationFinished(TrackedAnimation finishedAnimation)
        {
            ShouldStateExit = true;
        }

        private void HandleEnterFromBlocking(int previousState)
        {
            if (previousState == (int)CharacterStateType.Blocking)
            {
                WasBlocking = true;
            }
        }

        private void HandleExitToBlocking()
        {
            if (WasBlocking)
            {
                WasBlocking = false;
                Context.IsBlocking = true;
            }
        }
    }
}
