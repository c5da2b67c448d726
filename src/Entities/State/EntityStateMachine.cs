/*
 * State machine component that keeps states in a map by id and moves between them. Start builds
 * the map through the subclass and copies it into a list. Each Update makes sure there is a
 * current state, updates it and, if it asked to exit, picks the next one. Actions go to every
 * state, and any of them may call TriggerState to force a transition. Collisions and stat changes
 * go only to the current state.
 */
using System.Collections.Generic;
using IXNOREN.Utils;
using UnityEngine;

namespace IXNOREN.Entities.State
{
    public abstract class EntityStateMachine : EntityBehaviour
    {
        public int CurrentStateId { get; private set; }

        public int PreviousStateId { get; private set; }

        public EntityState CurrentState { get; protected set; }

        public EntityState PreviousState { get; protected set; }

        protected EntityState DefaultState { get; set; }

        protected Dictionary<int, EntityState> StateMap = new Dictionary<int, EntityState>();

        protected List<EntityState> StateList = new List<EntityState>();

        protected override void Start()
        {
            base.Start();

            PopulateStateMap();
            // Must come after PopulateStateMap, since the list is a copy of the map's values and
            // does not see later changes to the map.
            PopulateStateList();
        }

        private void PopulateStateList()
        {
            StateList = new List<EntityState>(StateMap.Count);

            foreach (EntityState state in StateMap.Values)
            {
                StateList.Add(state);
            }
        }

        protected abstract void PopulateStateMap();

        protected virtual void Update()
        {
            if (CurrentState == null)
            {
                // Once DefaultState is set, only the first Update takes this path, because a
                // transition to null never clears CurrentState.
                TransitionTo(DefaultState);
            }

            CurrentState.OnStateUpdate();

            if (CurrentState.ShouldStateExit)
            {
                TransitionTo(GetNextState());
            }
        }

        protected virtual bool TransitionTo(EntityState state)
        {
            if (state == null)
            {
                Logger.Error("Requested EntityStateMachine to transition to null state.");

                return false;
            }

            if (CurrentState != null)
            {
                // Re-entering the current id is refused. A state that keeps asking to exit with no
                // other option therefore stays put without re-running its hooks.
                if (CurrentState.StateId == state.StateId)
                {
                    return false;
                }

                PreviousStateId = CurrentState.StateId;
                // The leaving state is told the next id before PreviousState changes. On the very
                // first transition, the entering state receives PreviousStateId's initial value of
                // 0.
                CurrentState.OnStateExit(state.StateId);
                PreviousState = CurrentState;
            }

            CurrentStateId = state.StateId;
            CurrentState = state;
            CurrentState.ShouldStateExit = false;
            CurrentState.StateEnterTime = Time.time;
            CurrentState.OnStateEnter(PreviousStateId);

            return true;
        }

        protected virtual EntityState GetNextState()
        {
            // Give the current State a chance to specify where to exit to...
            if (CurrentState?.ExitTo >= 0 && StateMap.TryGetValue(CurrentState.ExitTo, out EntityState nextState) && IsTransitionValid(nextState))
            {
                return nextState;
            }

            // Otherwise, search the list of states and return the first one that is valid...
            foreach (EntityState state in StateList)
            {
                // The default state will get used if no other matches...
                if (state.StateId == DefaultState.StateId)
                {
                    continue;
                }

                // The first valid state in StateList order wins, so list order sets priority among
                // states that are valid in the same frame.
                if (IsTransitionValid(state))
                {
                    return state;
                }
            }

            return DefaultState;
        }

        protected virtual bool IsTransitionValid(EntityState toState)
        {
            if (toState == null)
            {
                return false;
            }

            if (CurrentState == null)
            {
                // When there is no current state, no need to check if we can transition from/to...
                return toState.IsValidState();
            }

            // Both sides must agree. The target must be valid and accept the current id, and the
            // current state must allow the target's id.
            return toState != CurrentState &&
                   toState.StateId != CurrentState.StateId &&
                   toState.IsValidState() &&
                   toState.CanTransitionFrom(CurrentState.StateId) &&
                   CurrentState.CanTransitionTo(toState.StateId);
        }

        public bool TriggerState(int toStateId)
        {
            // This runs first, so an uninterruptible state blocks every triggered transition, even
            // to an unknown id.
            if (CurrentState != null && CurrentState.CanBeInterrupted == false)
            {
                return false;
            }

            if (StateMap.TryGetValue(toStateId, out EntityState toState) == false)
            {
                return false;
            }

            if (IsTransitionValid(toState) == false)
            {
                return false;
            }

            return TransitionTo(toState);
        }

        public override bool OnEntityActionTriggered(EntityActionType actionType, object data)
        {
            bool actionTriggered = false;

            // The loop never stops early. Each state sees the action, and a later state's
            // TriggerState can move on again from a state an earlier one entered during the same
            // call.
            foreach (EntityState state in StateList)
            {
                if (state.OnEntityAction(actionType, data))
                {
                    actionTriggered = true;
                }
            }

            return actionTriggered;
        }

        public override void OnEntityCollision(Collision collision, CollisionMagnitudeType magnitude)
        {
            CurrentState?.OnEntityCollision(collision, magnitude);
        }

        public override void OnEntityStatModified(StatModificationDescriptor modifier, float adjustedAmount)
        {
            CurrentState?.OnEntityStatModified(modifier, adjustedAmount);
        }
    }
}
