/*
 * Icon button for one equipment slot of a paper doll, keeping its view in step with equip and
 * unequip events. Dropping an item on it tries to equip it and clears the view if the paper doll
 * refuses. Dragging it elsewhere unequips the slot. Equip events replace the view's resource
 * unless it already shows that item instance, and unequip events take the invalid-target path of
 * UpdateWatcher.
 */
using IXNOREN.Items;

namespace IXNOREN.UI
{
    public class PaperDollSlotButton : GuiIconButton
    {
        public PaperDollBase PaperDoll { get; set; }
        public PaperDollSlotType SlotType { get; set; }

        protected override void Start()
        {
            base.Start();
            Systems.Items.Events.ItemEquippedEvent += OnItemEquipped;
            Systems.Items.Events.ItemUnequippedEvent += OnItemUnequipped;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Systems.Items.Events.ItemEquippedEvent -= OnItemEquipped;
            Systems.Items.Events.ItemUnequippedEvent -= OnItemUnequipped;
        }

        public override void WasDroppedOn()
        {
            base.WasDroppedOn();
            if ((GuiView?.Resource is ItemGuiResource itemResource) && !PaperDoll.Equip(itemResource.Item))
            {
                GuiView.Clear(true);
            }
        }

        /// <summary>
        /// Bypasses the DragBehavior dispatch. UpdateWatcher with no destination lets
        /// InvalidTargetAction decide whether the view is cleared, and the slot is then unequipped.
        /// </summary>
        public override void OnDrop(IDragonDrop destination)
        {
            // If we've already handled this internally
            if (destination == this)
            {
                return;
            }

            UpdateWatcher(null);
            PaperDoll.Unequip(SlotType);
        }

        private void OnItemEquipped(Item item, PaperDollBase paperDoll, PaperDollSlotType slotType)
        {
            bool handleItem = (paperDoll == PaperDoll && slotType == SlotType);
            if (!handleItem)
            {
                return;
            }

            // The same instance is already shown, so the view's resource object is not replaced.
            if (GuiView.Resource is ItemGuiResource itemResource && (itemResource.ItemInstanceGuid == item.InstanceGuid))
            {
                return;
            }

            GuiView.SetResource(new ItemGuiResource(item.InstanceGuid));
        }

        private void OnItemUnequipped(Item item, PaperDollBase paperDoll, PaperDollSlotType slotType)
        {
            if (paperDoll != PaperDoll || slotType != SlotType)
            {
                return;
            }
            UpdateWatcher(null);
        }
    }
}
