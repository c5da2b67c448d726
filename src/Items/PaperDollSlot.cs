using System;

namespace IXNOREN.Items {
    /// <summary>
    /// Manages data about an item equipped to a paperdoll slot / attach point
    /// </summary>
    public sealed class PaperDollSlot {
        /// <summary>
        /// Slot owner; its item system event bus receives the equip and unequip events for this
        /// slot.
        /// </summary>
        public PaperDollBase Parent { get; private set; }

        public PaperDollSlotType Slot { get; private set; }

        public string ItemId { get; set; }

        public Item ItemInstance { get; set; } = null;

        /// <summary>
        /// A slot counts as open on ItemId alone, so an ItemInstance left set with an empty id
        /// still reads as open.
        /// </summary>
        public bool IsOpen => String.IsNullOrEmpty(ItemId);

        public PaperDollSlot(PaperDollBase parent, PaperDollSlotType slotType) {
            Parent = parent;
            Slot = slotType;
        }

        /// <summary>
        /// Equips the specified item to this slot if possible.
        /// </summary>
        public bool Equip(Item item, EquipmentAttachPoint attachPoint) {
            // already equipped
            if(String.Equals(item.Descriptor.Id, ItemId, StringComparison.OrdinalIgnoreCase)) {
                // Matching on the descriptor id means re-equipping an item of the same type is a
                // no-op, even if it is a different instance, and fires no event.
                return true;
            }

            // ensure item can be equipped in slot
            if(!CanEquip(item)) {
                // A rejected item leaves the current item equipped; the unequip below runs only
                // after the check passes.
                return false;
            }

            // unequip existing item
            Unequip();

            // equip item
            ItemInstance = item;
            // The id is read from the stored instance so ItemId and ItemInstance always describe
            // the same item after a successful equip.
            ItemId = ItemInstance.Descriptor.Id;

            // trigger event
            Parent.Systems.Items.Events.TriggerItemEquippedEvent(ItemInstance, Parent, Slot);

            return true;
        }

        /// <summary>
        /// Unequips the currently equipped item if present
        /// </summary>
        public void Unequip() {
            // The unequipped event fires only when both id and instance are set; either way both
            // fields are cleared below.
            if(!String.IsNullOrEmpty(ItemId) && ItemInstance != null) {
                Parent.Systems.Items.Events.TriggerItemUnequippedEvent(ItemInstance, Parent, Slot);
            }

            ItemId = null;
            ItemInstance = null;
        }

        /// <summary>
        /// Null, non-equippable and wrong-slot items are refused; the slot type must equal the
        /// descriptor's EquipSlot exactly.
        /// </summary>
        public bool CanEquip(Item item) {
            if(item == null) {
                return false;
            }

            // is the item equippable?
            if(!item.Descriptor.Equippable) {
                return false;
            }

            // is this the correct slot for the item?
            if(Slot != item.Descriptor.EquipSlot) {
                return false;
            }

            return true;
        }
    }
}
