/*
 * Turns one item's lifecycle callbacks into queued database update commands keyed by the item's
 * instance GUID and scene. Inventory moves, equipment changes and slot updates each enqueue an
 * UpdateItemInstanceCommand carrying only the fields that changed. OnUpdate polls the proxy's pose
 * and enqueues a command only when it moved past a small tolerance. The monitor subscribes to the
 * item manager's slot-updated event on construction and unsubscribes through OnDestruction, which
 * the finalizer also calls.
 */
using System;
using System.Linq;
using UnityEngine;
using IXNOREN.Database;
using IXNOREN.Entities;
using IXNOREN.Utils;

namespace IXNOREN.Items
{
    /// <summary>
    /// Monitors an item's lifecycle and triggers database synchronization calls
    /// accordingly.
    /// </summary>
    public sealed class ItemSyncMonitor : IItemEventHandler
    {
        /// <summary>
        /// Tolerance used for both the position and rotation comparisons, so movement below it
        /// produces no database writes.
        /// </summary>
        const float SyncEpsilon = 0.01f;

        public Item MonitoredItem { get; }
        public bool RequiresOutOfInventorySync { get; set; } = false;
        /// <summary>
        /// Last pose written to the database; compared against the proxy each update to decide
        /// whether another write is needed.
        /// </summary>
        private Vector3 LastPosition;
        private Quaternion LastRotation;

        public ItemSyncMonitor(Item monitoredItem)
        {
            MonitoredItem = monitoredItem;

            // Skips subscribing when the item or any link of the system chain is null, leaving the
            // monitor to sync only through its direct callbacks.
            if (MonitoredItem?.Systems?.Items != null)
            {
                MonitoredItem.Systems.Items.Events.InventorySlotUpdatedEvent += OnInventorySlotUpdated;
            }
        }

        ~ItemSyncMonitor()
        {
            OnDestruction();
        }

        public void OnUpdate()
        {
            SyncWhenOutOfInventory();
        }

        /// <summary>
        /// Looks to see if an item is detached from its owner's reference while
        /// still remaining live in memory and syncs the item's data with the
        /// database.
        /// </summary>
        private void SyncWhenOutOfInventory()
        {
            // An item with an entity owner is persisted through the inventory callbacks instead,
            // so only ownerless items are polled here.
            if (MonitoredItem.EntityOwnerGuid != Guid.Empty)
            {
                return;
            }

            // Without a proxy there is no world transform to read.
            if (MonitoredItem.IsInInventory == true || MonitoredItem.Proxy == null)
            {
                return;
            }

            // A change in either position or rotation beyond SyncEpsilon, as judged by MathUtils,
            // triggers one write that also carries the proxy's sparkle flag.
            if (!MathUtils.VectorEquals(LastPosition, MonitoredItem.Proxy.transform.position, SyncEpsilon) ||
                !MathUtils.QuaternionEquals(LastRotation, MonitoredItem.Proxy.transform.rotation, SyncEpsilon))
            {
                // Stored before enqueueing so the next update compares against what was just sent.
                LastPosition = MonitoredItem.Proxy.transform.position;
                LastRotation = MonitoredItem.Proxy.transform.rotation;

                MonitoredItem.Systems.Database.CommandPool.EnqueueCommand(new UpdateItemInstanceCommand(MonitoredItem.InstanceGuid, MonitoredItem.Scene,
                                                                                                      updatedPosition: LastPosition, updatedRotation: LastRotation,
                                                                                                      shouldSparkle: MonitoredItem.Proxy.ShouldSparkle));
            }
        }

        public void OnCreation()
        {
        }

        public void OnDestruction()
        {
            // Read once: the finalizer thread can run while the game manager is replaced, before
            // the new item manager has its events.
            var events = MonitoredItem?.Systems?.Items?.Events;
            if (events != null)
            {
                events.InventorySlotUpdatedEvent -= OnInventorySlotUpdated;
            }
        }

        public void OnEnterInventory(Guid ownerInstanceGuid, int inventorySlotIndex)
        {
            // Records the new owner and slot index; stack count and pose are left out of this
            // command.
            MonitoredItem.Systems.Database.CommandPool.EnqueueCommand(new UpdateItemInstanceCommand( MonitoredItem.InstanceGuid,
                                                                                                    MonitoredItem.Scene,
                                                                                                    updatedEntityGuid: ownerInstanceGuid, 
                                                                                                    updatedInventorySlot: inventorySlotIndex));
        }

        public void OnEquipped(PaperDollBase paperDoll, PaperDollSlotType slotType)
        {
            MonitoredItem.Systems.Database.CommandPool.EnqueueCommand(new UpdateItemInstanceCommand(MonitoredItem.InstanceGuid, MonitoredItem.Scene, updatedEquipmentSlot: slotType));
        }

        public void OnLeaveInventory(Guid inventoryOwner)
        {
            // Clears the owner and resets the slot to 0, the same slot value ItemManager inserts
            // for a freshly spawned item.
            MonitoredItem.Systems.Database.CommandPool.EnqueueCommand(new UpdateItemInstanceCommand(MonitoredItem.InstanceGuid,
                                                                                                    MonitoredItem.Scene,
                                                                                                    updatedEntityGuid: Guid.Empty,
                                                                                                    updatedInventorySlot: 0));
        }

        public void OnUnequipped()
        {
            // PaperDollSlotType.None marks the item as unequipped, matching the value used when an
            // item is first inserted.
            MonitoredItem.Systems.Database.CommandPool.EnqueueCommand(new UpdateItemInstanceCommand(MonitoredItem.InstanceGuid, 
                                                                                                    MonitoredItem.Scene,
                                                                                                    updatedEquipmentSlot: PaperDollSlotType.None));
        }

        public void OnUsed()
        {
        }

        /// <summary>
        /// Called when an inventory slot attached to an entity or container is updated (added, removed, etc).
        /// </summary>
        private void OnInventorySlotUpdated(InventorySlot slot, InventorySlot.UpdateAction action)
        {
            // A destroyed or unloaded item's monitor lets go of the event here.
            if (MonitoredItem == null)
            {
                OnDestruction();
                return;
            }

            // The IsOpen check comes first so an open slot's Item is never read; slots holding
            // other items are ignored too.
            if (slot.IsOpen ||
               (slot.Item.InstanceGuid != MonitoredItem.InstanceGuid))
            {
                return;
            }

            // Only additions and stack-size changes write the slot index and current stack count;
            // every other action falls through without a database update.
            switch (action)
            {
                case InventorySlot.UpdateAction.ItemAdded:
                case InventorySlot.UpdateAction.ItemStackSizeDecreased:
                case InventorySlot.UpdateAction.ItemStackSizeIncreased:

                    MonitoredItem.Systems.Database.CommandPool.EnqueueCommand(new UpdateItemInstanceCommand(MonitoredItem.InstanceGuid,
                                                                                                            MonitoredItem.Scene,
                                                                                                            updatedInventorySlot: slot.SlotIndex,
                                                                                                            updatedStacksCount: MonitoredItem.StackCount));
                    break;
            }
        }
    }
}
