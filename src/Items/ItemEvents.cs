/*
 * Central hub for item notifications. Trigger methods that carry a lifecycle step call the item's
 * own hook first and then raise the event, so subscribers see the updated item; the other triggers
 * only raise their event. Equipping is deferred through GameManager.Instance.DelayedActions with
 * an argument of 2, while unequipping happens at once. Inventory entry and exit are batched as
 * lists of ItemTransitionData, so one event covers several items.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using IXNOREN.Entities;
using static IXNOREN.Items.ItemEvents;

namespace IXNOREN.Items
{
    public sealed class ItemEvents
    {
        #region Scene
        public event OnItemSpawned ItemSpawnedEvent;

        /// <summary>
        /// Null items are ignored; otherwise OnCreation runs before ItemSpawnedEvent, which
        /// ItemGlobalTracker uses to record the item's scene.
        /// </summary>
        public void TriggerItemSpawnedEvent(Item item)
        {
            if (item == null) return;

            item.OnCreation();
            ItemSpawnedEvent?.Invoke(item);
        }

        public event OnItemDestroyed ItemDestroyedEvent;

        /// <summary>
        /// OnDestruction runs before subscribers such as ItemGlobalTracker forget the item.
        /// </summary>
        public void TriggerItemDestroyedEvent(Item item)
        {
            if (item == null) return;

            item.OnDestruction();
            ItemDestroyedEvent?.Invoke(item);
        }

        #endregion Scene

        public event OnItemUnloaded ItemUnloadedEvent;

        /// <summary>
        /// Passes only a Guid and a scene id and calls no item hook.
        /// </summary>
        public void TriggerItemUnloadedEvent(Guid guid, string sceneId)
        {
            ItemUnloadedEvent?.Invoke(guid, sceneId);
        }

        public event OnItemsEnterInventory ItemsEnterInventoryEvent;

        /// <summary>
        /// data must not be null, and each entry needs a Slot because its SlotIndex is read; all
        /// items are moved into the inventory before the single batched event fires.
        /// </summary>
        public void TriggerItemsEnterInventoryEvent(List<ItemTransitionData> data, Guid ownerInstanceId)
        {
            foreach (var transition in data)
            {
                transition.Item.OnEnterInventory(ownerInstanceId, transition.Slot.SlotIndex);
            }

            ItemsEnterInventoryEvent?.Invoke(data, ownerInstanceId);
        }

        public event OnItemsLeaveInventory ItemsLeaveInventoryEvent;

        /// <summary>
        /// Wraps one item in a one-entry list, taking a snapshot of its current Count, and reuses
        /// the batched path.
        /// </summary>
        public void TriggerItemLeaveInventoryEvent(Item item, InventorySlot prevSlot, Guid prevOwnerInstanceId)
        {
            var item_datas = new List<ItemTransitionData>();
            item_datas.Add(new ItemTransitionData()
            {
                Item = item,
                Slot = prevSlot,
                Count = item.Count
            });
            TriggerItemsLeaveInventoryEvent(item_datas, prevOwnerInstanceId);
        }

        public void TriggerItemsLeaveInventoryEvent(List<ItemTransitionData> data, Guid prevOwnerInstanceId)
        {
            foreach (var transition in data)
            {
                // Uses the position-less overload, so each proxy lands where GetDropLocation
                // chooses.
                transition.Item.OnLeaveInventory(prevOwnerInstanceId);
            }

            ItemsLeaveInventoryEvent?.Invoke(data, prevOwnerInstanceId);
        }

        /// <summary>
        /// Count is an int fixed when the entry is built; it does not follow later changes to the
        /// item.
        /// </summary>
        public sealed class ItemTransitionData
        {
            public Item Item;
            public int Count;

            // previous slot/bag index
            public InventorySlot Slot;
        }

        public event OnItemPickedUp ItemPickedUpEvent;

        /// <summary>
        /// The pickup, drop, merge, slot, weapon and shield triggers only notify subscribers and
        /// change no item state here.
        /// </summary>
        public void TriggerItemPickedUpEvent(Item item, Guid entityId, bool isPlayer)
        {
            ItemPickedUpEvent?.Invoke(item, entityId, isPlayer);
        }

        public event OnItemDropped ItemDroppedEvent;

        public void TriggerItemDroppedEvent(Item item, Guid entityId, bool isPlayer)
        {
            ItemDroppedEvent?.Invoke(item, entityId, isPlayer);
        }

        public event OnItemMerge ItemMergeEvent;

        public void TriggerItemMergeEvent(Item primary, Item secondary, int primaryCount, int secondaryCount)
        {
            ItemMergeEvent?.Invoke(primary, secondary, primaryCount, secondaryCount);
        }

        public event OnInventorySlotUpdated InventorySlotUpdatedEvent;

        public void TriggerInventorySlotUpdatedEvent(InventorySlot slot, InventorySlot.UpdateAction action)
        {
            InventorySlotUpdatedEvent?.Invoke(slot, action);
        }

        public event OnItemEquipped ItemEquippedEvent;

        public void TriggerItemEquippedEvent(Item item, PaperDollBase paperDoll, PaperDollSlotType slotType)
        {
            if (item == null) return;

            // Item.OnEquipped and the event both run inside the delayed action, so IsEquipped
            // stays false until it executes; the null check happens only when the action is
            // enqueued.
            GameManager.Instance.DelayedActions.Enqueue(() =>
            {
                item.OnEquipped(paperDoll, slotType);
                ItemEquippedEvent?.Invoke(item, paperDoll, slotType);
            }, 2);
        }

        public event OnItemUnequipped ItemUnequippedEvent;

        /// <summary>
        /// Runs synchronously, which HandleLeaveInventory relies on so the item is unequipped
        /// before its proxy is made.
        /// </summary>
        public void TriggerItemUnequippedEvent(Item item, PaperDollBase paperDoll, PaperDollSlotType slotType)
        {
            if (item == null) return;

            item.OnUnequipped();
            ItemUnequippedEvent?.Invoke(item, paperDoll, slotType);
        }

        public event OnWeaponArmed WeaponArmedEvent;

        public void TriggerWeaponArmedEvent(WeaponItem weapon)
        {
            WeaponArmedEvent?.Invoke(weapon);
        }

        public event OnWeaponDisarmed WeaponDisarmedEvent;

        public void TriggerWeaponDisarmedEvent(WeaponItem weapon)
        {
            WeaponDisarmedEvent?.Invoke(weapon);
        }

        public event OnWeaponSecondaryModeToggled OnWeaponSecondaryModeToggledEvent;

        public void TriggerWeaponSecondaryModeToggle(WeaponItem item, WeaponSecondaryMode mode, bool toggleOn)
        {
            OnWeaponSecondaryModeToggledEvent?.Invoke(item, mode, toggleOn);
        }

        public event OnShieldArmed ShieldArmedEvent;

        public void TriggerShieldArmedEvent(ShieldItem Shield)
        {
            ShieldArmedEvent?.Invoke(Shield);
        }

        public event OnShieldDisarmed ShieldDisarmedEvent;

        public void TriggerShieldDisarmedEvent(ShieldItem Shield)
        {
            ShieldDisarmedEvent?.Invoke(Shield);
        }

        /// <summary>
        /// Delegate types for the events above; their arguments are passed through unchanged.
        /// </summary>
        public delegate void OnItemSpawned(Item item);
        public delegate void OnItemDestroyed(Item item);
        public delegate void OnItemUnloaded(Guid guid, string sceneId);
        public delegate void OnItemsEnterInventory(List<ItemTransitionData> data, Guid ownerInstanceId);
        public delegate void OnItemsLeaveInventory(List<ItemTransitionData> data, Guid prevOwnerInstanceId);

        public delegate void OnItemPickedUp(Item item, Guid entityId, bool isPlayer);
        public delegate void OnItemDropped(Item item, Guid entityId, bool isPlayer);

        public delegate void OnItemMerge(Item primary, Item secondary, int primaryCount, int secondaryCount);
        public delegate void OnInventorySlotUpdated(InventorySlot slot, InventorySlot.UpdateAction action);

        public delegate void OnItemEquipped(Item item, PaperDollBase paperDoll, PaperDollSlotType slotType);
        public delegate void OnItemUnequipped(Item item, PaperDollBase paperDoll, PaperDollSlotType slotType);

        public delegate void OnWeaponArmed(WeaponItem weapon);
        public delegate void OnWeaponDisarmed(WeaponItem weapon);
        public delegate void OnWeaponSecondaryModeToggled(WeaponItem item, WeaponSecondaryMode mode, bool toggleOn);

        public delegate void OnShieldArmed(ShieldItem Shield);
        public delegate void OnShieldDisarmed(ShieldItem Shield);
    }
}
