/*
 * Base contract for a state. The machine asks IsValidState and both CanTransition methods before
 * entering it, and calls the enter, update and exit hooks. It reads the flags below to decide when
 * and where the state leaves.
 */
using IXNOREN.Utils;
using UnityEngine;

namespace IXNOREN.Entities.State
{
    public abstract class EntityState
    {
        public abstract int StateId { get; }

        public abstract string StateName { get; }

        /// <summary>
        /// The state sets this to ask the machine to pick a next state after the current update.
        /// TransitionTo resets it to false on entry.
        /// </summary>
        public bool ShouldStateExit { get; set; }

        public float StateEnterTime { get; set; }

        public EntityStateMachine StateMachine { get; private set; }

        public Entity Entity
        {
            get { return StateMachine?.Entity; }
        }

        /// <summary>
        /// -1 means no preference. A value of 0 or more is a state id that GetNextState tries
        /// first.
        /// </summary>
        public int ExitTo { get; protected set; } = -1;

        /// <summary>
        /// False blocks only TriggerState. Update-driven exits and direct TransitionTo calls still
        /// leave the state.
        /// </summary>
        public virtual bool CanBeInterrupted { get; } = true;

        public abstract bool IsValidState();

        public abstract bool CanTransitionTo(int state);

        public abstract bool CanTransitionFrom(int state);

        public abstract void OnStateEnter(int previousState);

        public abstract void OnStateExit(int nextState);

        public abstract void OnStateUpdate();

        public virtual void SetStateMachine(EntityStateMachine stateMachine)
        {
            StateMachine = stateMachine;
        }

        public virtual bool OnEntityAction(EntityActionType actionType, object data)
        {
            return false;
        }

        public virtual void OnEntityCollision(Collision collision, CollisionMagnitudeType magnitude)
        {
        }

        public virtual void OnEntityStatModified(StatModificationDescriptor modifier, float adjustedAmount)
        {
        }
    }
}
