/*
 * Checks whether the character's state machines are currently in a given state type. OnStart
 * gathers every CharacterStateMachine under the character and, for humanoids, its leg and arm
 * machines. Update then either scans all of them or, when CheckAllMachines is false, only the leg
 * and arm machines whose flags are set.
 */
using System.Collections.Generic;
using System.Linq;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using IXNOREN.Entities;
using IXNOREN.Entities.State.Character;
using IXNOREN.Utils;

namespace IXNOREN.AI.Tasks.Conditionals
{
    public sealed class IsInLogicState : IXNORENConditional
    {
        public CharacterStateType LogicState;
        public bool CheckLegMachine;
        public bool CheckArmMachine;
        /// <summary>
        /// When true, the leg and arm flags are ignored.
        /// </summary>
        public bool CheckAllMachines = true;
        
        private List<CharacterStateMachine> AllStateMachines;
        private CharacterStateMachine LegStateMachine;
        private CharacterStateMachine ArmStateMachine;

        /// <summary>
        /// Reads the machines when the task starts, as the base resolves Character in OnStart.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
            if (Character == null)
            {
                // Without a character, AllStateMachines stays null and Update always fails.
                return;
            }

            if (Character is HumanoidEntity humanoid)
            {
                LegStateMachine = humanoid.LegStateMachine;
                ArmStateMachine = humanoid.ArmStateMachine;
            }
            
            // A character without any machines gets an empty list, which Update also treats as
            // failure, even in leg/arm mode.
            AllStateMachines = Character.GetComponentsInChildren<CharacterStateMachine>()?.ToList() 
                               ?? new List<CharacterStateMachine>();
        }

        protected override TaskStatus Update()
        {
            if (AllStateMachines.IsNullOrEmpty())
            {
                return TaskStatus.Failure;
            }

            if (CheckAllMachines)
            {
                foreach (var machine in AllStateMachines)
                {
                    if (machine.CurrentStateType == LogicState)
                    {
                        return TaskStatus.Success;
                    }
                }
            }
            else
            {
                // Non-humanoid characters have no leg or arm machine, so this mode fails for them.
                if (CheckLegMachine && LegStateMachine != null && LegStateMachine.CurrentStateType == LogicState)
                {
                    return TaskStatus.Success;
                }
                if (CheckArmMachine && ArmStateMachine != null && ArmStateMachine.CurrentStateType == LogicState)
                {
                    return TaskStatus.Success;
                }
            }

            return TaskStatus.Failure;
        }
    }
}
