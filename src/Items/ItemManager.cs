using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using IXNOREN.Database;
using IXNOREN.Entities;

namespace IXNOREN.Items
{
    /// <summary>
    /// Manages the creation, destruction, loading, and unloading of items from the world.
    ///
    /// Items fall into different classifications according to certain conditions.
    ///     In Inventory:
    ///         The transform reference for these items is set to null. They then act as child transform refs
    ///         for the entity which owns them. When they are removed from the entity's inventory, either
    ///         by entity drop, destruction, equipping onto a paper doll, etc, their transform reference is
    ///         then set to a valid transform such as their proxy or the entity that owns them.
    ///
    /// </summary>
    public sealed class ItemManager : IXNORENBehaviour, ISystemManager
    {
        /// <summary>
        /// Failed is zero so a default-initialized status reads as a failed merge.
        /// </summary>
        public enum ItemMergeStatus
        {
            Failed = 0,
            Success,
            Partial
        }

        /*
         * Public Interface
         */
        public bool IsReady => ItemDictionary?.Ready ?? false;
        public ItemEvents Events { get; private set; }
        public ItemDictionary ItemDictionary { get; private set; }
        public ItemGlobalTracker GlobalItemTracker { get; private set; }

        /// <summary>
        /// Events must exist before anything can subscribe, and the dictionary is populated here
        /// but only gets its mappings assigned later in Update, once loading reports complete.
        /// </summary>
        public bool Initialize()
        {
            Events            = new ItemEvents();
            GlobalItemTracker = new ItemGlobalTracker();

            ItemDictionary = new ItemDictionary();
            ItemDictionary.Populate();

            // Items leaving an inventory get detached from the owner's hierarchy and placed at the
            // owner's position.
            Events.ItemsLeaveInventoryEvent += OnItemsLeaveInventory;

            return true;
        }

        public void PostInitialize()
        {
        }

        public bool Shutdown()
        {
            // Shutdown only unloads the dictionary; tracked item instances and event subscriptions
            // are left as they are.
            ItemDictionary.UnloadAll();

            return true;
        }

        void Update()
        {
            if (ItemDictionary is null)
            {
                return;
            }

            // AssignMappings runs every frame for as long as the status stays LoadingComplete.
            if (ItemDictionary.Status == Utils.ResourceMapStatus.LoadingComplete)
            {
                ItemDictionary.AssignMappings();
            }
        }

        ///
        /// Spawn
        ///
        public Item SpawnItem(string itemId, Vector3 position, Quaternion rotation, Scene scene, bool? overrideAddRigidbodyToProxy = null)
        {
            return SpawnItem(itemId, Guid.Empty, scene, position, rotation, overrideAddRigidbodyToProxy);
        }

        public Item SpawnItem(string itemId, Guid ownerInstanceGuid, Scene scene, bool? overrideAddRigidbodyToProxy = null)
        {
            return SpawnItem(itemId, ownerInstanceGuid, scene, Vector3.zero, Quaternion.identity, overrideAddRigidbodyToProxy);
        }


        /// <summary>
        /// Returns null when the item id has no metadata. A Guid.Empty or unknown owner, or one
        /// that is not a CharacterEntity, spawns the item loose at position and rotation.
        /// </summary>
        private Item SpawnItem(string itemId, Guid ownerInstanceGuid, Scene scene, Vector3 position, Quaternion rotation, bool? overrideAddRigidbodyToProxy = null)
        {
            ItemDictionaryData data = ItemDictionary.GetMetadata(itemId);
            if (data is null)
            {
                return null;
            }

            GameObject itemGameObject   = Instantiate(data.PrefabResource.GetGameObject());
            Item       itemInstance     = itemGameObject.GetComponent<Item>();

            // Every spawned item gets a fresh instance id, which is also the database key for the
            // insert below.
            itemInstance.InstanceGuid   = Guid.NewGuid();
            itemInstance.Descriptor     = itemGameObject.GetComponent<ItemDescriptor>();

            if (overrideAddRigidbodyToProxy is not null)
            {
                itemInstance.AddRigidbodyToProxy = (bool)overrideAddRigidbodyToProxy;
            }

            // The spawned event comes before inventory placement so scene trackers register the
            // item before any container sees it.
            Events.TriggerItemSpawnedEvent(itemInstance);

            // Put the item into the entity's inventory if able, otherwise, the item needs to be
            // dropped onto the ground
            CharacterEntity ownerCharEntity = Systems.Entities.GlobalEntityTracker.Get(ownerInstanceGuid) as CharacterEntity;
            Guid? ownerInstanceId = null;
            if (ownerCharEntity != null)
            {
                ownerInstanceId = ownerCharEntity.InstanceGuid;
            }

            // The insert is queued before the inventory add, so the row is written with slot 0 and
            // no equip slot even when the add later fails and the item drops.
            Systems.Database.CommandPool.EnqueueCommand(new InsertItemInstanceCommand(itemId, scene, itemInstance.InstanceGuid, ownerInstanceId, 0, PaperDollSlotType.None, itemInstance.StackCount, position, rotation, false));

            // If the inventory rejects the item (for example, when full), it falls to the world
            // and keeps the owner id for the leave-inventory handling.
            if (ownerCharEntity?.Inventory == null ||
               !ownerCharEntity.Inventory.Add(itemInstance))
            {
                itemInstance.transform.parent = null;
                itemInstance.OnLeaveInventory(ownerInstanceId ?? Guid.Empty, position, rotation);
            }

            return itemInstance;
        }

        public bool DestroyItemStack(Guid itemGuid)
        {
            Item item = GlobalItemTracker.Get(itemGuid);
            if (item == null)
            {
                Logger.Warning($"Requested to destroy item with unknown GUID '{itemGuid}'");
                return false;
            }

            return DestroyItemStack(item);
        }

        /// <summary>
        /// Order matters: inventory removal, then the destroyed event, then GameObject destruction,
        /// then the database delete. The call returns true even when the inventory removal fails.
        /// </summary>
        public bool DestroyItemStack(Item item)
        {
            if (item == null)
            {
                Logger.Warning($"Requested to destroy null item.");
                return false;
            }

            // Remove from container/entity inventory
            // Place before 'Destroy' because RemoveFromInventory is expected to return false if there is no item to remove it from.
            RemoveFromInventory(item, true);

            // Clean up the proxies and remove the item. This must occur after the item is removed from its container
            // because we might have attached the item to the proxy when 'AddRigidbodyToProxy' was enabled.
            Events.TriggerItemDestroyedEvent(item);
            
            // Unity's Destroy is deferred to the end of the frame, so item fields such as
            // InstanceGuid are still readable for the delete command below.
            Destroy(item.gameObject);

            // Remove from database
            Systems.Database.CommandPool.EnqueueCommand(new DeleteItemInstanceCommand(item.InstanceGuid));

            return true;
        }

        /// <summary>
        /// count is subtracted without validation; a count at or above the stack size destroys the
        /// whole stack, and a negative count grows it.
        /// </summary>
        public bool DestroyItem(Item item, int count = 1)
        {
            if (item == null)
            {
                Logger.Warning($"Requested to destroy null item.");
                return false;
            }

            // For example, Count 5 with count 2 leaves 3 and queues an update; with count 5 or
            // more the stack is destroyed.
            item.Count -= count;
            if (item.Count <= 0)
            {
                DestroyItemStack(item);
            }
            else
            {
                // The count update is always tagged with the main scene, whatever scene the item
                // is actually in.
                Systems.Database.CommandPool.EnqueueCommand(new UpdateItemInstanceCommand(item.InstanceGuid,   scene: Systems.Scenes.Main,
                                                                                          updatedStacksCount: item.Count));
            }

            return true;
        }

        /// <summary>
        /// All-or-nothing pre-check: if any requested id is short, this returns false before
        /// anything is destroyed. The same id listed twice is checked separately against the full
        /// count, so the combined amount can exceed what the inventory holds.
        /// </summary>
        public bool TryDestroyItemsInInventory(Inventory inventory, List<(string ItemId, int Count)> items)
        {
            Dictionary<string, List<InventorySlot>> cache   = new Dictionary<string, List<InventorySlot>>();

            foreach (var itemKvp in items)
            {
                if (inventory.GetItemCount(itemKvp.ItemId) < itemKvp.Count)
                {
                    return false;
                }

                // Slots are cached before destruction starts, because destroying items changes the
                // inventory contents.
                cache[itemKvp.ItemId] = inventory.Find(itemKvp.ItemId);
            }

            foreach (var itemKvp in items)
            {
                int itemCount = itemKvp.Count;
                foreach (InventorySlot slot in cache[itemKvp.ItemId])
                {
                    if (itemCount <= 0)
                    {
                        break;
                    }
                    // Takes the smaller of the slot's stack and what remains; for example, needing
                    // 7 from slots of 5 and 4 removes 5, then 2.
                    int removeCount = slot.Item.Count >= itemCount ? itemCount : slot.Item.Count;

                    itemCount -= removeCount;

                    // Note, this will remove the item from the inventory as well during its destruction.
                    DestroyItem(slot.Item, removeCount);
                }
            }

            return true;
        }

        /// <summary>
        /// Intended for internal use by ItemMergeStacks only. This function should not be
        /// used to remove items from across the application unless you know what you're doing.
        /// </summary>
        private void DestroyItemStackNoEvent(Item item)
        {
            if (item == null)
            {
                return;
            }

            Destroy(item.gameObject);

            // Remove from database
            Systems.Database.CommandPool.EnqueueCommand(new DeleteItemInstanceCommand(item.InstanceGuid));
        }

        /// <summary>
        /// Loads an item in a container (e.g., Inventory).
        /// </summary>
        public Item LoadItemInInventory(Guid guid, string itemId, int stackCount)
        {
            ItemDictionaryData data = ItemDictionary.GetMetadata(itemId);

            if (data is null)
            {
                return null;
            }

            Item item = GlobalItemTracker.Get(guid);
            if (item != null)
            {
                return item;
            }

            GameObject go = Instantiate(data.PrefabResource.GetGameObject()) as GameObject;

            item = go.GetComponent<Item>();
            item.InstanceGuid        = guid;
            item.Descriptor          = data.Descriptor;
            item.StackCount          = stackCount;

            // Triggers scene item tracking, so this must occur before the item is assigned to a container.
            Events.TriggerItemSpawnedEvent(item);

            return item;
        }

        /// <summary>
        /// Loads an item in the world.
        /// </summary>
        public Item LoadItemOutOfInventory(Guid guid, string itemId, int stackCount, Vector3 position, Quaternion rotation, bool shouldSparkle)
        {
            ItemDictionaryData data = ItemDictionary.GetMetadata(itemId);

            if (data is null)
            {
                return null;
            }

            Item item = GlobalItemTracker.Get(guid);
            if (item != null)
            {
                // It is possible for the item to be out of memory range, but kept in memory because it is held in an entity's
                // inventory. Since we are instantiating it out of inventory, we must enable it, as it would have been
                // disabled when it went out of range.
                item.gameObject.SetActive(true);
                item.Proxy?.gameObject.SetActive(true);
                
                return item;
            }

            GameObject go = Instantiate(data.PrefabResource.GetGameObject()) as GameObject;

            item = go.GetComponent<Item>();
            item.InstanceGuid        = guid;
            item.Descriptor          = data.Descriptor;
            item.StackCount          = stackCount;

            // Triggers scene item tracking, so this must occur before the item is assigned to a container.
            Events.TriggerItemSpawnedEvent(item);

            // Guid.Empty as the previous owner marks an item that was never in an inventory; this
            // call places it in the world and creates its proxy.
            item.OnLeaveInventory(Guid.Empty, position, rotation);

            // Re-exposed attach point responsible for whether or not an item sparkles. This is technically
            // not our business, but during item loading, we need to restore this state and given that we have
            // a proxy here, we kinda have to break our rule.
            if (item.Proxy != null)
            {
                item.Proxy.ShouldSparkle = shouldSparkle;
            }

            return item;
        }

        /// <summary>
        /// The item is only deactivated when its own memory range matches the segment distance
        /// being processed, so items with other ranges are left to their own segment pass.
        /// </summary>
        public void DeactivateItem(Guid guid, Scene scene, World.WorldSegmentDistance distance)
        {
            Item item = scene.ItemTracker.Get(guid);

            // If the item is owned by a container, do not deactivate it. The only expected time to execute this routine
            // is when we have an in-world item.
            if (item?.Proxy == null || item.Descriptor.InMemoryRange != distance)
            {
                return;
            }

            item.gameObject.SetActive(false);
            item.Proxy.gameObject.SetActive(false);
        }

        /// <summary>
        /// Identical to DeactivateItem except we take into account hierarchy. What this means is that if an
        /// item is owned by a container, or if an item proxy does not exist, skip the Deactivation process,
        /// since all items must have an active GO to register proper behaviors to them, etc.
        ///
        /// When DeactivateItem is called through WorldSegmentSystem/WorldSegment, then the item must be checked by
        /// hierarchy since WorldSegmentSystem cannot take items in containers into account, since they have no
        /// in-world encapsulated bounding area (they're them).
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="scene"></param>
        public void DeactivateItem(Guid guid, Scene scene)
        {
            Item item = scene.ItemTracker.Get(guid);

            // If the item is owned by a container, do not deactivate it. The only expected time to execute this routine
            // is when we have an in-world item.
            if (item?.Proxy == null)
            {
                return;
            }

            item.gameObject.SetActive(false);
            item.Proxy.gameObject.SetActive(false);
        }

        public void UnloadItem(Guid guid, Scene scene, World.WorldSegmentDistance distance)
        {
            Item item = scene.ItemTracker.Get(guid);

            // If the item is owned by a container, do not unload it. The only expected time to execute this routine
            // is when we have an in-world item.
            if (item?.Proxy == null || item.Descriptor.InMemoryRange != distance)
            {
                return;
            }

            Events.TriggerItemUnloadedEvent(guid, scene.Id);
            
            // The proxy and the item are separate GameObjects, so both must be destroyed. Neither
            // the database row nor the global tracker is touched here.
            Destroy(item.Proxy.gameObject);
            Destroy(item.gameObject);
        }

        /// <summary>
        /// Overloaded version of 'UnloadItem' which is intended for scene unloading only. Does not take item
        /// hierarchy into account as that would prevent the item from unloading. Expected that this method
        /// is only really used by the Scene Manager.
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="scene"></param>
        public void UnloadItem(Guid guid, Scene scene)
        {
            Item item = scene.ItemTracker.Get(guid);

            // If the item is owned by a container, do not unload it. The only expected time to execute this routine
            // is when we have an in-world item.
            if (item?.Proxy == null)
            {
                return;
            }

            Events.TriggerItemUnloadedEvent(guid, scene.Id);

            Destroy(item.Proxy.gameObject);
            Destroy(item.gameObject);
        }

        /// <summary>
        /// Removes the item from its current owner's inventory. Optionally remove
        /// the item due to deletion (and hence deletion from inventory)
        /// </summary>
        public bool RemoveFromInventory(Guid itemGuid, bool removeDueToDestruction)
        {
            Item item = GlobalItemTracker.Get(itemGuid);
            return RemoveFromInventory(item, removeDueToDestruction);
        }

        /// <summary>
        /// Removes the item from its current owner's inventory. Optionally remove
        /// the item due to deletion (and hence deletion from inventory)
        /// </summary>
        public bool RemoveFromInventory(Item item, bool removeDueToDestruction)
        {
            if (item == null ||
                item.InstanceGuid == Guid.Empty)
            {
                return false;
            }

            if (item.EntityOwnerGuid == Guid.Empty)
            {
                return true;
            }

            CharacterEntity entityOwner = Systems.Entities.GlobalEntityTracker.Get(item.EntityOwnerGuid) as CharacterEntity;
            if (entityOwner == null)
            {
                Logger.Warning($"Failed to locate owner {item.EntityOwnerGuid} of item {item.InstanceGuid} for removal.");
                return false;
            }

            // On destruction, the owner link is cleared before Inventory.Remove and no dropped
            // event is raised.
            if (removeDueToDestruction)
            {
                item.ClearEntityOwner();
            }

            entityOwner.Inventory.Remove(item, removeDueToDestruction);
            if (!removeDueToDestruction)
            {
                Events.TriggerItemDroppedEvent(item, entityOwner.InstanceGuid, entityOwner.IsPlayer);
            }

            return true;
        }

        public bool TransferToInventory(Guid itemGuid, Guid destEntity)
        {
            Item item             = GlobalItemTracker.Get(itemGuid);
            CharacterEntity entity    = Systems.Entities.GlobalEntityTracker.Get(destEntity) as CharacterEntity;

            return TransferToInventory(item, entity?.Inventory);
        }

        public bool TransferToInventory(Item item, Guid destEntity)
        {
            CharacterEntity entity = Systems.Entities.GlobalEntityTracker.Get(destEntity) as CharacterEntity;

            return TransferToInventory(item, entity?.Inventory);
        }

        public bool TransferToInventory(Item item, Entity destEntity)
        {
            return TransferToInventory(item, (destEntity as CharacterEntity)?.Inventory);
        }

        /// <summary>
        /// A failed removal aborts the transfer. A failed Add after a successful removal leaves the
        /// item ownerless.
        /// </summary>
        public bool TransferToInventory(Item item, Inventory inventory)
        {
            if (item == null ||
                inventory == null)
            {
                return false;
            }

            if (!RemoveFromInventory(item, false))
            {
                return false;
            }

            return inventory.Add(item);
        }

        /// <summary>
        /// Swapping is only allowed within a single owner's inventory.
        /// </summary>
        public bool SwapItems(Item a, Item b)
        {
            if (a?.EntityOwner == null ||
                b?.EntityOwner == null ||
                a.EntityOwner != b.EntityOwner)
            {
                return false;
            }

            return SwapItems(a, b, a.EntityOwner.Inventory);
        }

        public bool SwapItems(Item a, Item b, Inventory inventory)
        {
            InventorySlot slotA = inventory?.Find(a);
            InventorySlot slotB = inventory?.Find(b);

            if (slotA is null ||
                slotB is null)
            {
                return false;
            }

            // Both slots are emptied before either is refilled, so neither item is ever held in
            // two slots at once.
            slotA.RemoveItem();
            slotB.RemoveItem();
            slotA.SetItem(b);
            slotB.SetItem(a);

            return true;
        }

        /// <summary>
        /// Transfers as many of secondary into primary as possible in stacks.
        ///
        /// Used initially for supporting drag initiated while stack splitting.
        /// </summary>
        public ItemMergeStatus MergeItemStacks(Item primary, Item secondary)
        {
            if (primary == null || secondary == null)
            {
                return ItemMergeStatus.Failed;
            }

            // For now, make sure items are the same before merging (Note: Even if they are unstackable, the quantity is 1, so everything is fine).
            if (!string.Equals(primary.Descriptor?.Id, secondary.Descriptor?.Id))
            {
                return ItemMergeStatus.Failed;
            }

            int primaryStackCount = primary.Count;
            int secondaryStackCount = secondary.Count;

            int totalCount = primaryStackCount + secondaryStackCount;

            if (totalCount <= primary.Descriptor.StackSize)
            {
                primary.Count = totalCount;
                secondary.Count = 0;

                // The event fires while the secondary still exists with Count 0, before it is
                // destroyed.
                Events.TriggerItemMergeEvent(primary, secondary, primary.Count, 0);
                DestroyItemStackNoEvent(secondary);

                return ItemMergeStatus.Success;
            }
            else
            {
                primary.Count = primary.Descriptor.StackSize;
                secondary.Count = totalCount - primary.Descriptor.StackSize;

                Events.TriggerItemMergeEvent(primary, secondary, primary.Count, secondary.Count);
            }

            return ItemMergeStatus.Partial;
        }

        private void OnItemsLeaveInventory(List<ItemEvents.ItemTransitionData> data, Guid prevOwnerInstanceId)
        {
            foreach (var item in data)
            {
                item.Item.transform.parent   = null;
                item.Item.transform.position = item.Slot.Inventory.Entity.transform.position;
            }
        }

        /// <summary>
        /// Monitors to check whether any item that is live in-memory also has a valid segment.
        /// Segmentless items should be moved to the database.
        ///
        /// Ensures a 1:1 mapping between in-world items and world segments.
        ///
        /// NOTE: This domain of responsibility possibly belongs to the scene due to the environmental specificity of
        /// item spawning. That is, an item may be mapped to X scene where X scene requires an item spawned in a different
        /// environment (e.g., Trammel + Ilshenar + Ter Mur, depending on (X,Z) positioning).
        /// </summary>
        public World.WorldSegmentState SyncItemWithSegmentState(Item item)
        {
            if (item?.Proxy == null)
            {
                return World.WorldSegmentState.Unloaded;
            }

            // Assumes a segment tracker exists for the item's memory range.
            World.WorldSegmentState state = Scene.World.SegmentTracker.Get(item.Descriptor.InMemoryRange)
                                                         .GetSegmentState(item.Proxy.transform.position.x, item.Proxy.transform.position.z);
            
            switch (state)
            {
                case World.WorldSegmentState.InMemory:
                    item.Proxy.gameObject.SetActive(true);
                    break;
                case World.WorldSegmentState.Deactivated:
                    // These calls go through the hierarchy-agnostic overloads, because the segment
                    // state has already been resolved for this item's own range.
                    DeactivateItem(item.InstanceGuid, item.Scene);
                    break;
                case World.WorldSegmentState.Unloaded:
                    UnloadItem(item.InstanceGuid, item.Scene);
                    break;
            }

            return state;
        }

        public Item GetItem(Guid instanceGuid)
        {
            return GlobalItemTracker.Get(instanceGuid);
        }
    }
}
