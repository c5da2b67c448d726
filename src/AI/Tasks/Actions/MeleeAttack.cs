using BehaviorDesigner.Runtime.Tasks;
using IXNOREN.AI.Tasks.Conditionals;
using Action = BehaviorDesigner.Runtime.Tasks.Action;
using TaskStatus = BehaviorDesigner.Runtime.Tasks.TaskStatus;

namespace IXNOREN.AI.Tasks.Actions
{
    /// <summary>
    /// Keeps attacking while the target is in melee range. It never fails once a target exists, and
    /// it only succeeds after the attack limit is reached.
    /// </summary>
    [TaskCategory("Combat")]
    [TaskDescription("Performs melee attacks, when in range, either one or many times.")]
    public class MeleeAttack : IXNORENAction
    {
        public bool LimitAttackCount;
        
        public int MaxAttacks;
        
        /// <summary>
        /// Counts only the attacks the entity accepted. It is reset on each start, so the limit
        /// applies per run of the task.
        /// </summary>
        private int AttacksPerformed;
        
        public override void OnStart()
        {
            base.OnStart();

            AttacksPerformed = 0;
        }

        public override TaskStatus OnUpdate()
        {
            var target = AIContext.TargetObject;
        
            if (target == null)
            {
                return TaskStatus.Failure;
            }
            
            // If target is in melee range, attack them
            if (IsInMeleeRange.IsInRange(Character, target.transform.position))
            {
                // A refused trigger, for example during a cooldown, does not count towards
                // MaxAttacks.
                if (Character.TriggerEntityAction(IXNOREN.Entities.EntityActionType.Attack))
                {
                    AttacksPerformed++;
                }

                // If the AI has performed the maximum number of attacks then the task has completed successfully
                if (LimitAttackCount && AttacksPerformed >= MaxAttacks)
                {
                    return TaskStatus.Success;
                }
                
                // Attack has been performed, but we still have more attacks to do. Task is still running.
                return TaskStatus.Running;
            }
            
            // Otherwise, the target is not in range, and the task is still running.
            return TaskStatus.Running;
        }
    }
}
