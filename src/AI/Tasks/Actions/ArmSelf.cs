/*
 * Behavior-tree action that makes the character draw its weapon. It succeeds at once if already
 * armed; otherwise it reports the ArmWeapon entity action's result.
 */
using BehaviorDesigner.Runtime.Tasks;
using IXNOREN.Entities;

namespace IXNOREN.AI.Tasks.Actions
{
    [TaskCategory("Combat")]
    public sealed class ArmSelf : IXNORENAction
    {
        public override TaskStatus OnUpdate()
        {
            // Already armed counts as success, so the ArmWeapon action is never triggered a second
            // time.
            if (CharacterContext.IsArmed)
            {
                return TaskStatus.Success;
            }
            
            if (Character.TriggerEntityAction(EntityActionType.ArmWeapon, null))
            {
                return TaskStatus.Success;
            }
            
            return TaskStatus.Failure;
        }
    }
}
