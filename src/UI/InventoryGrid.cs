/*
 * Lays out one button per slot of an Inventory in an eight-column grid. Each button is bound to
 * its slot index, and each occupied slot shows its item through an ItemGuiResource keyed by the
 * item's instance GUID. Slot update events for this inventory refresh the matching button when an
 * item is added.
 */
using IXNOREN.Items;
using IXNOREN.Utils;
using TMPro;
using UnityEngine;

namespace IXNOREN.UI
{
    public class InventoryGrid : GuiIconButtonGrid
    {
        public Inventory Inventory { get; set; }

        public override void RegisterEvents()
        {
            Systems.Items.Events.InventorySlotUpdatedEvent += OnInventorySlotUpdated;
        }

        protected void OnDestroy()
        {
            Systems.Items.Events.InventorySlotUpdatedEvent -= OnInventorySlotUpdated;
        }

        public override void Rebuild()
        {
            if( Inventory == null )
                return;

            Columns = 8;
            // Rows round up: a size of 20 gives (19 / 8) + 1 = 3 rows, and a size of 16 gives 2.
            Rows    = ((Inventory.Size - 1) / 8) + 1;

            // Columns and Rows are set first because the base Rebuild creates the buttons that
            // At(i) returns below.
            base.Rebuild();

            for( int i = 0; i < Inventory.Size; i++ )
            {
                // Assumes every button at a slot index is an InventorySlotButton.
                var slotButton = At(i) as InventorySlotButton;

                slotButton.Inventory       = Inventory;
                slotButton.InventorySlotIndex = i;

                var itemInstance = Inventory.At(i)?.Item;

                if( itemInstance != null )
                    slotButton.GuiView.SetResource( new ItemGuiResource( itemInstance.InstanceGuid ) );
            }
        }

        public GuiIconButton GetSlotButtonContaining( Item findItem ) 
        {
            // Linear scan that matches by instance GUID rather than by reference. Returns null
            // when no slot holds the item.
            for( int i = 0; i < Inventory.Size; i++ )
            {
                var item = Inventory.At(i)?.Item;
                var slot = At(i);

                if (item == null || slot == null)
                    continue;

                if( item.InstanceGuid == findItem.InstanceGuid )
                    return slot;
            }

            return null;
        }

        private void OnInventorySlotUpdated( InventorySlot slot, InventorySlot.UpdateAction action )
        {
            // The event is global, so updates for other inventories are ignored.
            if( slot.Inventory != Inventory )
                return;

            var viewButton = At(slot.SlotIndex);

            if( viewButton == null )
                return;

            switch( action )
            {
                case InventorySlot.UpdateAction.ItemAdded:
                    viewButton.GuiView.SetResource( new ItemGuiResource( slot.Item.InstanceGuid ) );
                    break;
                case InventorySlot.UpdateAction.ItemRemoved:
                    break;
                default:
                    break;
            }
        }
    }
}
