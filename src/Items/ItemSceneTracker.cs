/*
 * Keeps a per-scene map from instance GUID to in-world Item, filled and emptied by the item
 * manager's spawn and destroy events. Each handler ignores items whose scene Id differs from the
 * parent scene's Id, compared without case, so several trackers can listen to one event source.
 * The spatial grid starts as a null object and is built from the parent world's dimensions the
 * first time an item is tracked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using IXNOREN.Database;
using IXNOREN.Utils;
using IXNOREN.World;

namespace IXNOREN.Items
{
    /// <summary>
    /// Tracks all in-world items within activate world segments.
    /// </summary>
    public sealed class ItemSceneTracker
    {
        public Scene Parent { get; }
        private Dictionary<Guid, Item> ItemMap { get; } = new Dictionary<Guid, Item>();
        /// <summary>
        /// Starts as a null grid so callers can test IsNull instead of null; Track replaces it
        /// once.
        /// </summary>
        public IAtomicSpatialGrid SpatialGrid { get; private set; } = new NullAtomicSpatialGrid();


        float TimeBetweenSyncs = 1.0f;
        float TimeSinceLastSync;


        public ItemSceneTracker(Scene parentScene)
        {
            Parent = parentScene;

            // Items will be controlled/tracked by ItemManager.
            GameManager.Instance.Items.Events.ItemSpawnedEvent += OnItemSpawned;
            GameManager.Instance.Items.Events.ItemDestroyedEvent += OnItemDestroyed;
        }

        ~ItemSceneTracker()
        {
            GameManager.Instance.Items.Events.ItemSpawnedEvent -= OnItemSpawned;
            GameManager.Instance.Items.Events.ItemDestroyedEvent -= OnItemDestroyed;
        }

        public void OnUpdate(float delta)
        {
            SyncModifiedItemsWithDatabase(delta);
        }

        public void Track(Item item)
        {
            if (item == null)
            {
                return;
            }

            if (SpatialGrid.IsNull)
            {
                SpatialGrid = new AtomicSpatialGrid(Parent.World.WorldDimensions, Parent.World.SegmentsPerDimension);
            }

            // Indexer assignment means tracking the same GUID twice replaces the entry rather than
            // throwing.
            ItemMap[item.InstanceGuid] = item;
        }

        public void Untrack(Item item)
        {
            ItemMap.Remove(item.InstanceGuid);
        }

        private void OnItemSpawned(Item item)
        {
            if (item == null)
            {
                return;
            }

            if (!string.Equals(item.Scene.Id, Parent.Id, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            Track(item);
        }
        
        private void OnItemDestroyed(Item item)
        {
            if (item == null)
            {
                return;
            }

            if (!string.Equals(item.Scene.Id, Parent.Id, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            Untrack(item);
        }

        /// <summary>
        /// Returns null rather than throwing when the GUID is not tracked.
        /// </summary>
        public Item Get(Guid instanceGuid)
        {
            if (!ItemMap.ContainsKey(instanceGuid))
            {
                return null;
            }

            return ItemMap[instanceGuid];
        }

        private void SyncModifiedItemsWithDatabase(float delta)
        {
            
        }
    }
}
