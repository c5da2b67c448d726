/*
 * Reverse of arming: succeeds immediately when the character is unarmed, otherwise triggers the
 * DisarmWeapon entity action with no argument and maps its boolean result to Success or Failure.
 */
using BehaviorDesigner.Runtime.Tasks;
using IXNOREN.Entities;

namespace IXNOREN.AI.Tasks.Actions
{
    [TaskCategory("Combat")]
    public sealed class DisarmSelf : IXNORENAction
    {
        public override TaskStatus OnUpdate()
        {
            if (!CharacterContext.IsArmed)
            {
                return TaskStatus.Success;
            }
            
            if (Character.TriggerEntityAction(EntityActionType.DisarmWeapon, null))
            {
                return TaskStatus.Success;
            }
            
            return TaskStatus.Failure;
        }
    }
}
