/*
 * Succeeds when the AI context holds either a target object or a target position, so later tasks
 * can rely on at least one being set.
 */
using BehaviorDesigner.Runtime.Tasks;
using IXNOREN.Utils;
using UnityEngine;

namespace IXNOREN.AI.Tasks.Conditionals
{
    [TaskCategory("Targets")]
    [TaskDescription("Succeeds if AIContext.TargetObject or AIContext.TargetPosition have a value.")]
    public sealed class HasTarget : IXNORENConditional
    {
        protected override TaskStatus Update()
        {
            if (AIContext.TargetObject == null && !AIContext.TargetPosition.HasValue)
            {
                return TaskStatus.Failure;
            }

            return TaskStatus.Success;
        }
    }
}
