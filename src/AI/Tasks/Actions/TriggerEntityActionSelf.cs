/*
 * Behavior tree action that asks the entity itself to perform the configured action type. It
 * succeeds when TriggerEntityAction returns true and fails otherwise, all within one update.
 */
using IXNOREN.Entities;
using BehaviorDesigner.Runtime.Tasks;
using TaskStatus = BehaviorDesigner.Runtime.Tasks.TaskStatus;

namespace IXNOREN.AI.Tasks.Actions
{
    [TaskCategory("General")]
    public sealed class TriggerEntityActionSelf : IXNORENAction
    {
        public EntityActionType ActionType;
        
        public override TaskStatus OnUpdate()
        {
            if (BaseEntity.TriggerEntityAction(ActionType))
            {
                return TaskStatus.Success;
            }

            return TaskStatus.Failure;
        }
    }
}
