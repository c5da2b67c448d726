/*
 * Conditional that succeeds when the context's target object lies within the character's melee
 * reach, with the distance test also offered as a static helper.
 */
using BehaviorDesigner.Runtime.Tasks;
using IXNOREN.Entities;
using UnityEngine;

namespace IXNOREN.AI.Tasks.Conditionals
{
    [TaskCategory("Combat")]
    public sealed class IsInMeleeRange : IXNORENConditional
    {
        protected override TaskStatus Update()
        {
            GameObject entity = AIContext.TargetObject;
            if (entity == null)
            {
                return TaskStatus.Failure;
            }

            if(IsInRange(Character, entity.transform.position))
            {
                return TaskStatus.Success;
            }

            return TaskStatus.Failure;
        }

        public static bool IsInRange(CharacterEntity self, Vector3 target)
        {
            float distance = Vector3.Distance(self.transform.position, target);
            float unarmedRange = self.GetMeleeAttackRange();
            float weaponReachExtension = self.Inventory.PaperDoll.GetEquippedWeapon()?.MeleeRange ?? 0f;
            // Reach is the unarmed range plus the equipped weapon's MeleeRange, or plus 0 with no
            // weapon; for example 1.5 unarmed and 0.8 weapon gives 2.3, and a target exactly 2.3
            // away still counts.
            float meleeRange = unarmedRange + weaponReachExtension;
            return distance <= meleeRange;
        }
    }
}
