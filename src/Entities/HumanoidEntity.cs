using System.Linq;
using UnityEngine;
using IXNOREN.Animation;
using IXNOREN.Entities.State.Character;
using IXNOREN.Items;

namespace IXNOREN.Entities
{
    /// <summary>
    /// Encapsulates behavior for humanoid characters (player, humans & caveman)
    /// </summary>
    public class HumanoidEntity : CharacterEntity
    {
        /// <summary>
        /// Humanoid's have a separate leg state machine.
        /// </summary>
        public CharacterStateMachine LegStateMachine;

        /// <summary>
        /// Humanoid's have a separate arm state machine.
        /// </summary>
        public CharacterStateMachine ArmStateMachine;

        protected override void Start()
        {
            base.Start();

            // Missing state machines are only logged; Start goes on.
            if (LegStateMachine == null)
            {
                Logger.Error($"Entity '{name}' ({Id}) is missing {nameof(LegStateMachine)}.");
            }

            if (ArmStateMachine == null)
            {
                Logger.Error($"Entity '{name}' ({Id}) is missing {nameof(ArmStateMachine)}.");
            }
        }

        #region Animation Events

        /// <summary>
        /// Returns the shortest melee range of the character and any held weapons.
        /// </summary>
        public override float GetMeleeAttackRange()
        {
            // Unarmed characters use their own melee range only.
            if (!Context.IsArmed)
            {
                return MeleeRange;
            }

            WeaponItem left = Inventory.PaperDoll.GetSlot(PaperDollSlotType.HeldLeft)?.ItemInstance as WeaponItem;
            WeaponItem right = Inventory.PaperDoll.GetSlot(PaperDollSlotType.HeldRight)?.ItemInstance as WeaponItem;

            // An empty hand or a non-weapon item counts as infinite, so it never wins the minimum.
            float leftMeleeRange = left != null ? left.MeleeRange : float.MaxValue;
            float rightMeleeRange = right != null ? right.MeleeRange : float.MaxValue;

            // The shortest of the character, left and right ranges wins. Example: 2, 1.5 and none
            // gives 1.5.
            return Mathf.Min(MeleeRange, Mathf.Min(leftMeleeRange, rightMeleeRange));
        }

        #endregion
    }
}
