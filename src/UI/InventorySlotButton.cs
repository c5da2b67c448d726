/*
 * Icon button bound to one inventory slot. When something is dropped on it and its view holds an
 * item resource, that item is moved into this slot index.
 */
using Sirenix.Serialization;
using IXNOREN.Items;

namespace IXNOREN.UI
{
    public class InventorySlotButton : GuiIconButton
    {
        [OdinSerialize]
        public Inventory Inventory { get; set; }
        public int InventorySlotIndex { get; set; }

        public override void WasDroppedOn()
        {
            base.WasDroppedOn();
            if (GuiView?.Resource is ItemGuiResource itemResource)
            {
                Inventory.MoveItemToSlot(itemResource.Item, InventorySlotIndex);
            }
        }
    }
}
