/*
 * Behavior tree action that calls Clear on the character's AI context when the task starts, then
 * succeeds on every update.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using Action = BehaviorDesigner.Runtime.Tasks.Action;
using TaskStatus = BehaviorDesigner.Runtime.Tasks.TaskStatus;

namespace IXNOREN.AI.Tasks.Actions
{
    [TaskCategory("General")]
    public sealed class ClearContext : IXNORENAction
    {
        public override void OnStart()
        {
            base.OnStart();
        
            // Must follow base.OnStart, which assigns AIContext.
            AIContext.Clear();
        }

        public override TaskStatus OnUpdate()
        {
            return TaskStatus.Success;
        }
    }
}
