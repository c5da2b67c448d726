/*
 * Behavior tree action that makes the character interact once with the AI context's target object.
 * It fails if there is no target, if the target has no IInteractable component, or if that
 * component reports it cannot be interacted with; otherwise it calls OnInteract and succeeds in
 * the same update.
 */
using IXNOREN.Entities;
using IXNOREN.Interactables;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using TaskStatus = BehaviorDesigner.Runtime.Tasks.TaskStatus;

namespace IXNOREN.AI.Tasks.Actions
{
    [TaskCategory("General")]
    public sealed class InteractWithTarget : IXNORENAction
    {
        public override TaskStatus OnUpdate()
        {
            GameObject target = AIContext.TargetObject;
        
            if (target == null)
            {
                return TaskStatus.Failure;
            }
                
            IInteractable interactable = target.GetComponent<IInteractable>();
                
            if (interactable == null)
            {
                return TaskStatus.Failure;
            }
            
            if (!interactable.IsInteractable())
            {
                return TaskStatus.Failure;
            }
                
            interactable.OnInteract(Character, false);
       
            return TaskStatus.Success;
        }
    }
}
