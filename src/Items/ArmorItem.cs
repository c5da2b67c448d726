/*
 * An equipped item that cannot be armed. On equip and unequip it runs the base handler first and
 * then UpdateEquippedState.
 */
using UnityEngine;
using IXNOREN.Database;
using IXNOREN.Entities;
using IXNOREN.UI;

namespace IXNOREN.Items
{
    public class ArmorItem : EquippedItem
    {
        public override bool CanBeArmed
        {
            get => false;
        }
        
        public override void OnEquipped(PaperDollBase paperDoll, PaperDollSlotType slotType)
        {
            base.OnEquipped(paperDoll, slotType);
            UpdateEquippedState();
        }

        public override void OnUnequipped()
        {
            base.OnUnequipped();
            UpdateEquippedState();
        }
    }
}
