/*
 * A one-update state that marks the character armed. An ArmWeapon or Attack action records the
 * current frame and asks the machine to enter this state. The state is valid only in that same
 * frame and only while the character is unarmed. It asks to exit on its first update, and on exit
 * it sets the shared armed flag and clears sprinting.
 */
using IXNOREN.Items;
using UnityEngine;

namespace IXNOREN.Entities.State.Character
{
    public sealed class ArmWeaponState : CharacterState
    {
        /// <summary>
        /// -1 means no request is pending. Example: a request at frame 300 makes IsValidState true
        /// only while Time.frameCount is 300, so a request that is not answered that frame lapses
        /// on the next.
        /// </summary>
        private int ArmWeaponRequestedFrame = -1;
        private WeaponItem ArmedWeapon;

        public override CharacterStateType StateType
        {
            get { return CharacterStateType.ArmWeapon; }
        }

        public override bool IsValidState()
        {
            return ArmWeaponRequestedFrame == Time.frameCount && Context.IsArmed == false;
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
            GameManager.Instance.Entities.Events.TriggerEntityArmedEvent(Entity.InstanceGuid, isArmed: true);
        }

        public override void OnStateExit(int nextState)
        {
            Context.IsArmed = true;
            Context.IsSprinting = false;
            // Clearing the request keeps the same frame's request from choosing this state again
            // when the machine next searches for a valid state.
            ArmWeaponRequestedFrame = -1;
            ArmedWeapon = null;
        }

        public override void OnStateUpdate()
        {
            ShouldStateExit = true;
        }

        public override bool OnEntityAction(EntityActionType actionType, object data)
        {
            if (actionType == EntityActionType.ArmWeapon)
            {
                ArmWeaponRequestedFrame = Time.frameCount;
                ArmedWeapon = data as WeaponItem;

                return StateMachine.TriggerState(StateId);
            }

            // In some situations the player will try to go straight from sheathed to attacking,
            // so here we should assume that attack implies weapon readied...
            if (actionType == EntityActionType.Attack)
            {
                ArmWeaponRequestedFrame = Time.frameCount;
                ArmedWeapon = data as WeaponItem;

                return StateMachine.TriggerState(StateId);
            }

            return false;
        }
    }
}
