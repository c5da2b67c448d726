/*
 * Character state machine that builds its states from a list of CharacterStateType values through
 * CharacterStateFactory. A machine is either the legs (Base) or the arms kind.
 * PopulateCommonStates fills the list from enum value ranges for that kind and sets the default;
 * it must run before Start, where the base class turns the list into states. Start then resolves
 * the default state. On death the machine forces one last transition and disables itself.
 */
using System.Collections.Generic;
using System.Linq;
using IXNOREN.Animation;
using IXNOREN.Utils;
using UnityEngine;

namespace IXNOREN.Entities.State.Character
{
    public class CharacterStateMachine : EntityStateMachine
    {
        public CharacterStateMachineType MachineType;

        public CharacterStateType DefaultStateType;

        public List<CharacterStateType> StateTypes = new List<CharacterStateType>();

        public CharacterStateContext SharedContext { get; protected set; }

        public CharacterStateType CurrentStateType
        {
            // Falls back to Idle when there is no current state or the current state is not a
            // CharacterState.
            get { return (CurrentState as CharacterState)?.StateType ?? CharacterStateType.Idle; }
        }

        protected override void Start()
        {
            // The context is fetched before base.Start creates the states, so it is already set
            // while they are built.
            SharedContext = gameObject.GetComponentInParent<CharacterStateContext>();

            base.Start();

            if (StateMap.TryGetValue((int)DefaultStateType, out EntityState defaultState))
            {
                DefaultState = defaultState;
            }
            else
            {
                Logger.Warning("Missing default state definition for state machine on '" + gameObject.GetPath() + "'");
                // The fallback Idle state is not added to StateMap or StateList, so it can only be
                // reached as the default.
                DefaultState = new IdleState();
                DefaultState.SetStateMachine(this);
            }
        }

        public override void OnEntityDeath()
        {
            base.OnEntityDeath();

            if (StateMap.TryGetValue(1, out EntityState ragdollState))
            {
                // TransitionTo is called directly, skipping TriggerState's interrupt and validity
                // checks, so death can leave even an uninterruptible state.
                TransitionTo(ragdollState);
            }
            else
            {
                TransitionTo(DefaultState);
            }

            // Disabling the component stops Unity from calling Update, so the state entered here
            // is the last one.
            enabled = false;
        }

        protected override void PopulateStateMap()
        {
            StateMap.Clear();

            foreach (CharacterStateType type in StateTypes)
            {
                if (CharacterStateFactory.TryCreate(type, this, out CharacterState state))
                {
                    // Types the factory cannot create are skipped silently here.
                    StateMap[(int)type] = state;
                }
            }
        }

        public CharacterLayer GetDefaultLayer()
        {
            switch (MachineType)
            {
                case CharacterStateMachineType.Base:
                    return CharacterLayer.Base;

                case CharacterStateMachineType.Arms:
                    return CharacterLayer.Arms;
            }

            return CharacterLayer.Base;
        }

        private void ClearAllStates()
        {
            StateTypes.Clear();
        }

        public void PopulateCommonStates(bool isPlayer)
        {
            switch (MachineType)
            {
                case CharacterStateMachineType.Base:
                    PopulateListWithLegStates(isPlayer);
                    break;

                case CharacterStateMachineType.Arms:
                    PopulateListWithArmStates(isPlayer);
                    break;
            }
        }

        private void PopulateListWithLegStates(bool isPlayer)
        {
            // This appends to the list rather than replacing it. The Distinct call afterwards
            // removes repeats, whether from configured entries or from a second call.
            foreach (int num in System.Enum.GetValues(typeof(CharacterStateType)))
            {
                if (num.Between(0, 999) ||
                    num.Between(1000, 1999))
                {
                    StateTypes.Add((CharacterStateType)num);
                }

                // Add player-specific states if this is the entity controlled by the player...
                if (isPlayer && num.Between(10000, 10999))
                {
                    StateTypes.Add((CharacterStateType)num);
                }
            }

            StateTypes = StateTypes.Distinct().ToList();

            DefaultStateType = CharacterStateType.Idle;
        }

        private void PopulateListWithArmStates(bool isPlayer)
        {
            foreach (int num in System.Enum.GetValues(typeof(CharacterStateType)))
            {
                if (num.Between(2000, 2999))
                {
                    StateTypes.Add((CharacterStateType)num);
                }
            }

            // Staggered and Dazed are added by name, outside the arms range, so the arms machine
            // can also enter them.
            StateTypes.Add(CharacterStateType.Staggered);
            StateTypes.Add(CharacterStateType.Dazed);

            StateTypes = StateTypes.Distinct().ToList();

            DefaultStateType = CharacterStateType.ArmsIdle;
        }
    }
}
