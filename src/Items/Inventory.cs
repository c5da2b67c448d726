using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using MessagePack;
using IXNOREN.Entities;
using IXNOREN.UI;
using IXNOREN.Database.Models;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using IXNOREN.Utils;
using Animancer;
using static IXNOREN.Items.Inventory;
using IXNOREN.Database;

namespace IXNOREN.Items
{
    /// <summary>
    /// A fixed number of slots, each holding at most one item (which may be a stack). Contents come
    /// either from the starting list on first spawn or from the database after that.
    /// </summary>
    public class Inventory : EntityBehaviour, IInventory
    {
        /// <summary>
        /// The number of open slots this inventory has.
        /// </summary>
        public int Size { get; private set; }

        /// <summary>
        /// If set, this is the GameObject in which all item visuals will be contained.
        /// </summary>
        public GameObject      ContentsObject;

        public PaperDollBase   PaperDoll;

        public int StartSize = 8;

        /// <summary>
        /// The slots on this inventory.
        /// </summary>
        private List<InventorySlot> Slots = new List<InventorySlot>();

        [OdinSerialize]
        private List<StartingInventorySlot> StartingInventory = new List<StartingInventorySlot>();

        protected override void Start()
        {
            base.Start();

            // Slots must exist before items arrive from either source.
            Resize(StartSize);

            if(Entity.IsFirstSpawn)
            {
                SpawnInitialInventory();
            }
            else
            {
                GetItemsForEntityCommand command = new GetItemsForEntityCommand(EntityGuid);
                command.OnCompletedCallback = OnGetItemsForEntityCommandComplete;
                Systems.Database.CommandPool.EnqueueCommand(command);
            }

            // Set after the database query is queued, so equipping from the loaded records relies
            // on the query completing later than this line.
            PaperDoll = PaperDoll ?? GetComponent<PaperDollBase>();
        }

        private void SpawnInitialInventory()
        {
            if(StartingInventory == null || StartingInventory.Count == 0)
            {
                return;
            }
            
            foreach(var invSlot in StartingInventory)
            {
                // Items that fail to spawn are skipped, and so are their equip and action bar
                // entries.
                Item item = GameManager.Instance.Items.SpawnItem(invSlot.Item, EntityGuid, Entity.Scene);

                if(item == null)
                {
                    continue;
                }

                if(invSlot.Equipped)
                {
                    // Equipping is delayed (by 2) so that the paper doll is ready; the action bar
                    // assignment below waits instead for the GUI.
                    Systems.DelayedActions.Enqueue(() => PaperDoll.Equip(item), 2);
                }

                // Only the local player's inventory assigns action bar slots.
                if(invSlot.OnActionBar && Systems.PlayerData.Player == Entity)
                {
                    Systems.DelayedActions.Enqueue(() => GuiManager.Instance.Events.TriggerGuiStartingInventoryActionBarAssignmentEvent(item.InstanceGuid, invSlot.ActionBarIndex), 1, DelayedActionQueue.DelayedActionEvent.GuiReady);
                }
            }
        }

        private void OnGetItemsForEntityCommandComplete(DatabaseCommandBase command)
        {
            GetItemsForEntityCommand itemsCommand = command as GetItemsForEntityCommand;

            if(itemsCommand == null || itemsCommand.HasFailed)
            {
                Logger.Error($"Failed to retrieve inventory contents for entity {Entity.Id} ({Entity.InstanceGuid})");
                return;
            }
         
            foreach(ItemInstance record in itemsCommand.GetResults())
            {
                Item loaded = Systems.Items.LoadItemInInventory(record.guid, record.item_id, record.stacks_count);

                if(loaded == null)
                {
                    // A single item that fails to load is skipped, and the records after it are
                    // still added.
                    Logger.Error($"Failed to load item '{record.guid}' ({record.item_id}) for inventory of '{Entity.InstanceGuid}'");
                    continue;
                }

                // Puts the item back in its saved slot; if that slot is missing or taken, it goes
                // to the first free or mergeable slot.
                if(!Insert(record.inventory_slot_index, loaded) && !Add(loaded))
                {
                    Logger.Error($"Failed to add loaded item '{loaded.InstanceGuid}' ({record.item_id}) to inventory of '{Entity.InstanceGuid}'");
                    continue;
                }

                // Records with no equipment slot are only stored.
                if(record.EquipmentSlot == PaperDollSlotType.None)
                {
                    continue;
                }

                if(PaperDoll == null || !PaperDoll.HasSlot(record.EquipmentSlot))
                {
                    Logger.Error($"Loaded item '{loaded.InstanceGuid}' in inventory of '{Entity.InstanceGuid}' is equipped to slot {record.EquipmentSlot} but no such slot exists for entity.");
                    continue;
                }

                PaperDoll.Equip(loaded);
            }
        }

        /// <summary>
        /// Increase or decrease the number of slots in this inventory of a given size.
        /// </summary>
        /// <param name="size">The new number of slots this inventory should contain.</param>
        public void Resize(int size)
        {
            // A negative size is ignored and Size is left unchanged.
            if(size < 0)
            {
                return;
            }

            if(Slots.Count == size)
            {
                return;
            }

            if(Slots.Count > size)
            {
                // Shrinks from the end. Items in removed slots leave the inventory and are
                // unequipped.
                int index = Slots.Count - 1;
                while(Slots.Count > size)
                {
                    Remove(index, false);
                    Slots.RemoveAt(index);
                    index--;
                }
            }
            else
            {
                for(int i = Slots.Count; i < size; i++)
                {
                    // New slots are given their index in the list, so a slot's index always
                    // matches its position.
                    Slots.Add(new InventorySlot(this, i));
                }
            }

            Size = size;
        }

        /// <summary>
        /// Retrieve a slot from the inventory.
        /// </summary>
        /// <param name="index">The index of the slot to retrieve.</param>
        /// <returns>The requested slot.</returns>
        public InventorySlot At(int index)
        {
            if(index < 0 || index >= Slots.Count)
            {
                return null;
            }

            return Slots[index];
        }

        /// <summary>
        /// Add the specified item to the inventory.
        /// </summary>
        /// <param name="item">The item to add to the inventory.</param>
        /// <returns>True if the item was successfully added; false otherwise.</returns>
        public bool Add(Item item)
        {
            // Items are placed again and again until the whole count is placed or no slot takes
            // any more. For example, a count of 30 with 20 room in a matching stack and a free
            // slot merges 20, then places the remaining 10.
            int initialCount = item.Count;
            List<ItemEvents.ItemTransitionData> transitions = new List<ItemEvents.ItemTransitionData>();

            while(initialCount > 0)
            {
                TryAdd(item, out var slot, out var count);

                if(count == 0)
                {
                    break;
                }

                initialCount -= count;
                transitions.Add(new ItemEvents.ItemTransitionData() { Item = slot.Item, Count = count, Slot = slot });
            }

            if(transitions.Count > 0)
            {
                Systems.Items.Events.TriggerItemsEnterInventoryEvent(transitions, EntityGuid);
            }

            // Partial success returns false, but the part that was placed stays in the inventory
            // and is reported in the event.
            return initialCount == 0;
        }

        private void TryAdd(Item item, out InventorySlot slot, out int count)
        {
            slot = null;
            count = 0;

            int initialCount = item.Count;

            GetFirstSlotForItem(item, out var openSlot, out var mergeSlot);

            // merge with an existing stack
            if(mergeSlot != null)
            {
                // MergeItemStacks is expected to lower the count of the incoming item by the
                // amount it moves. Partial uses that drop as the amount placed.
                switch(Systems.Items.MergeItemStacks(mergeSlot.Item, item))
                {
                    case ItemManager.ItemMergeStatus.Success:
                        count = initialCount;
                        mergeSlot.ItemStackIncreased();
                        break;

                    case ItemManager.ItemMergeStatus.Partial:
                        count = initialCount - item.Count;
                        mergeSlot.ItemStackIncreased();
                        break;

                    case ItemManager.ItemMergeStatus.Failed:
                    default:
                        count = 0;
                        break;
                }

                // Once a mergeable stack is found, the free slot is not tried in this pass, even
                // if the merge fails.
                slot = mergeSlot;

                return;
            }

            // add in open slot
            if(openSlot != null)
            {
                // The whole remaining item object goes into the free slot, so the count placed is
                // all that was left.
                openSlot.SetItem(item);
                count = initialCount;
                slot = openSlot;

                item.transform.parent = ContentsObject?.transform ?? transform;
            }
        }

        private void GetFirstSlotForItem(Item item, out InventorySlot openSlot, out InventorySlot mergeSlot)
        {
            openSlot = null;
            mergeSlot = null;

            var entry = item.Descriptor;

            foreach(var slot in Slots)
            {
                // Stops once both a free slot and a mergeable slot have been found.
                if(openSlot != null && mergeSlot != null)
                {
                    break;
                }

                if(slot.IsOpen)
                {
                    if(openSlot == null)
                    {
                        openSlot = slot;
                    }

                    continue;
                }

                // Id matching here is case-sensitive; full stacks are skipped.
                if(!string.Equals(slot.Item.Descriptor.Id, entry.Id) || slot.Item.Count >= slot.Item.Descriptor.StackSize)
                {
                    continue;
                }

                // No break here, so until the loop ends early the last matching stack wins over
                // earlier ones.
                mergeSlot = slot;
            }
        }

        /// <summary>
        /// Insert the specified item into the inventory at the specified slot index.
        /// </summary>
        /// <param name="index">The index of the slot at which the item should be inserted.</param>
        /// <param name="item">The item to insert into the inventory.</param>
        /// <returns></returns>
        public bool Insert(int index, Item item)
        {
            InventorySlot slot = At(index);
            if(slot == null)
            {
                return false;
            }

            // Insert never merges; an occupied slot refuses the item.
            if(slot.Item != null)
            {
                return false;
            }

            slot.SetItem(item);
            
            // Item visuals live under ContentsObject when it is set, otherwise under this
            // inventory.
            item.gameObject.transform.parent = ContentsObject?.transform ?? transform;

            ItemEvents events = Systems.Items.Events;
            events.TriggerItemsEnterInventoryEvent(
                new List<ItemEvents.ItemTransitionData>
                {
                    new ItemEvents.ItemTransitionData() { Item = item, Count = item.StackCount, Slot = slot }
                },
                EntityGuid
            );

            return true;
        }

        /// <summary>
        /// Remove the item at the specified slot from the inventory.
        /// </summary>
        /// <param name="index">The index of the inventory slot from which to remove the item.</param>
        /// <returns>The item removed from the inventory; null if the item can not be removed.</returns>
        public Item Remove(int index, bool removeDueToDestruction)
        {
            InventorySlot slot = At(index);
            if(slot == null)
            {
                return null;
            }

            Item removed = slot.Item;
            // An equipped item is unequipped on this path, as in Remove(Item).
            if(removed != null && removed.IsEquipped)
            {
                PaperDoll.Unequip(removed.EquippedTo);
            }

            slot.RemoveItem();

            // Removal due to destruction raises only the slot update, not the leave event.
            if(!removeDueToDestruction)
            {
                Systems.Items.Events.TriggerItemLeaveInventoryEvent(removed, slot, EntityGuid);
            }

            return removed;
        }

        /// <summary>
        /// Remove the specified item from the inventory.
        /// </summary>
        /// <param name="item">The item to remove from the inventory.</param>
        /// <returns>True if the item was removed; false otherwise.</returns>
        public bool Remove(Item item, bool removeDueToDestruction)
        {
            InventorySlot slot = Find(item);
            if(slot == null)
            {
                return false;
            }

            // If this item is equipped, unequip it.
            if(item.IsEquipped)
            {
                PaperDoll.Unequip(item.EquippedTo);
            }

            slot.RemoveItem();

            if(!removeDueToDestruction)
            {
                Systems.Items.Events.TriggerItemLeaveInventoryEvent(item, slot, EntityGuid);
            }

            return true;
        }

        /// <summary>
        /// Find the specified item in the inventory and return a readonly reference to where the item is currently stored.
        /// </summary>
        /// <param name="item">The item to find.</param>
        /// <returns>A readonly reference to the slot where the item is currently stored, if found; null otherwise.</returns>
        public InventorySlot Find(Item item)
        {
            if(item == null)
            {
                return null;
            }

            foreach(var slot in Slots)
            {
                if(slot.Item == null)
                {
                    continue;
                }

                // Matches by instance guid, so a different object with the same guid still counts
                // as this item.
                if(slot.Item.InstanceGuid != item.InstanceGuid)
                {
                    continue;
                }

                return slot;
            }

            return null;
        }

        /// <summary>
        /// Find all inventory slots that contain the specified item.
        /// </summary>
        /// <param name="itemId">The ID of the item to find in the inventory.</param>
        /// <returns>(readonly) A list of all inventory slots containing the specified item.</returns>
        public List<InventorySlot> Find(string itemId)
        {
            List<InventorySlot> foundSlots = new List<InventorySlot>();

            foreach(var slot in Slots)
            {
                if(slot.IsOpen)
                {
                    continue;
                }

                // Case-sensitive match, unlike GetItemCount.
                if(!string.Equals(itemId, slot.Item.Descriptor.Id))
                {
                    continue;
                }

                foundSlots.Add(slot);
            }

            return foundSlots;
        }

        /// <summary>
        /// Move the specified item to the indexed slot in this inventory.
        /// </summary>
        /// <param name="item">The item to move.</param>
        /// <param name="slotIndex">The index of the slot to which the item should be moved.</param>
        public void MoveItemToSlot(Item item, int slotIndex)
        {
            InventorySlot itemSlot = Find(item);
            InventorySlot newSlot = At(slotIndex);

            if(itemSlot == null || newSlot == null || itemSlot == newSlot)
            {
                return;
            }

            // An item already in the target slot moves into the moved item's old slot. No enter
            // or leave event is raised, only slot updates.
            Item displaced = newSlot.Item;
            itemSlot.RemoveItem();
            newSlot.SetItem(item);
            if(displaced != null)
            {
                itemSlot.SetItem(displaced);
            }
        }

        /// <summary>
        /// Determine the total number of the specified item that are in the inventory slots.
        /// </summary>
        /// <param name="itemId">The ID of the item.</param>
        /// <returns></returns>
        public int GetItemCount(string itemId)
        {
            int count = 0;

            foreach(var slot in Slots)
            {
                if(slot.IsOpen)
                {
                    continue;
                }

                // Case-insensitive, so counts can include slots that Find(string) leaves out.
                if(!string.Equals(itemId, slot.Item.Descriptor.Id, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                // Adds up whole stacks across all slots.
                count += slot.Item.Count;
            }

            return count;
        }

        /// <summary>
        /// Temp class for serializing starting inventory items.
        /// </summary>
        private sealed class StartingInventorySlot
        {
            /// <summary>
            /// Item id to spawn at first spawn.
            /// </summary>
            public string    Item;

            public bool      Equipped;

            public bool      OnActionBar;

            public int       ActionBarIndex;

            /// <summary>
            /// Id list for the editor; when empty, ItemIdsNotLoaded is true.
            /// </summary>
            private static List<string> ItemIds
            {
                get
                {
                    return EditorAddressableList.ItemIds;
                }
            }

            private static bool ItemIdsNotLoaded
            {
                get
                {
                    return ItemIds.Count == 0;
                }
            }
        }
    }

    /// <summary>
    /// A single slot within a larger inventory container.
    /// </summary>
    public sealed class InventorySlot
    {
        public enum UpdateAction
        {
            None,
            ItemAdded,
            ItemRemoved,
            ItemStackSizeIncreased,
            ItemStackSizeDecreased,
        }

        /// <summary>
        /// The index of the slot in the inventory.
        /// </summary>
        public int		SlotIndex { get; private set; }

        /// <summary>
        /// The inventory that holds this slot.
        /// </summary>
        public Inventory Inventory { get; private set; }

        /// <summary>
        /// The item that is stored in this slot.
        /// </summary>
        public Item		Item { get; private set; }

        /// <summary>
        /// Whether the slot is empty.
        /// </summary>
        public bool		IsOpen
        {
            get
            {
                return Item == null;
            }
        }

        /// <summary>
        /// Create a new inventory slot.
        /// </summary>
        /// <param name="parent">The inventory to which this slot belongs.</param>
        /// <param name="index">The index of this slot within its parent inventory.</param>
        public InventorySlot(Inventory parent, int index)
        {
            Inventory = parent;
            SlotIndex = index;
        }

        /// <summary>
        /// Remove this slot's currently stored item, if any.
        /// </summary>
        /// <returns>The item removed from this slot's storage; null if the slot was already empty.</returns>
        public Item RemoveItem()
        {
            if(IsOpen)
            {
                return null;
            }

            Item removed = Item;
            Item = null;

            // The item is cleared before the event fires, so listeners see the slot as empty.
            GameManager.Instance.Items.Events.TriggerInventorySlotUpdatedEvent(this, UpdateAction.ItemRemoved);

            return removed;
        }

        /// <summary>
        /// Set this slot's item.
        /// </summary>
        /// <param name="item">The new item to store in this slot.</param>
        public void SetItem(Item item)
        {
            // Replaces any item already here without raising a removal event for it.
            Item = item;
            GameManager.Instance.Items.Events.TriggerInventorySlotUpdatedEvent(this, UpdateAction.ItemAdded);
        }

        /// <summary>
        /// Alert this slot that its item's stack size was increased.
        /// </summary>
        public void ItemStackIncreased()
        {
            GameManager.Instance.Items.Events.TriggerInventorySlotUpdatedEvent(this, UpdateAction.ItemStackSizeIncreased);
        }

        /// <summary>
        /// Alert this slot that its item's stack size was decreased.
        /// </summary>
        public void ItemStackDecreased()
        {
            GameManager.Instance.Items.Events.TriggerInventorySlotUpdatedEvent(this, UpdateAction.ItemStackSizeDecreased);
        }
    }
}
