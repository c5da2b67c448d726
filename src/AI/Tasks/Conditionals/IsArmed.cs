/*
 * Behaviour Designer conditional that succeeds when a character is armed, reading either this
 * task's own character or the CharacterEntity on the AI context's target object.
 */
using BehaviorDesigner.Runtime.Tasks;
using IXNOREN.Entities;
using UnityEngine;

namespace IXNOREN.AI.Tasks.Conditionals
{
    [TaskCategory("Combat")]
    public sealed class IsArmed : IXNORENConditional
    {
        public bool CheckSelf = true;
        public bool CheckTarget = false;

        protected override TaskStatus Update()
        {
            // CheckSelf takes precedence: with both flags true only the own character is checked,
            // CheckTarget is read only when CheckSelf is false, and with neither set the task
            // falls through to Failure.
            if (CheckSelf)
            {
                if (Character != null && Character.Context.IsArmed)
                {
                    return TaskStatus.Success;
                }
            }
            else if (CheckTarget)
            {
                GameObject targetEntity = AIContext.TargetObject;
                if (targetEntity != null)
                {
                    CharacterEntity entity = targetEntity.GetComponent<CharacterEntity>();
                    if (entity != null && entity.Context.IsArmed)
                    {
                        return TaskStatus.Success;
                    }
                }
            }
            return TaskStatus.Failure;
        }
    }
}
