/*
 * Maps each spawned item's instance Guid to its scene Id so an item can be found from any scene.
 * The map is filled and emptied by ItemEvents spawn and destroy events, and Get resolves the item
 * through that scene's own ItemTracker.
 */
using System;
using System.Collections.Generic;

namespace IXNOREN.Items
{
    public sealed class ItemGlobalTracker
    {
        private readonly Dictionary<Guid, string> ItemSceneMap = new Dictionary<Guid, string>();

        /// <summary>
        /// Subscribes in the constructor, so GameManager.Instance.Items must already exist.
        /// </summary>
        public ItemGlobalTracker()
        {
            GameManager.Instance.Items.Events.ItemSpawnedEvent += OnItemSpawned;
            GameManager.Instance.Items.Events.ItemDestroyedEvent += OnItemDestroyed;
        }

        ~ItemGlobalTracker()
        {
            GameManager.Instance.Items.Events.ItemSpawnedEvent -= OnItemSpawned;
            GameManager.Instance.Items.Events.ItemDestroyedEvent -= OnItemDestroyed;
        }

        /// <summary>
        /// Returns null when the Guid is unknown or its scene is not found.
        /// </summary>
        public Item Get(Guid itemGuid)
        {
            if (ItemSceneMap.TryGetValue(itemGuid, out var sceneId))
            {
                var scene = GameManager.Instance.Scenes.GetScene(sceneId);
                if (scene != null)
                {
                    return scene.ItemTracker.Get(itemGuid);
                }
            }

            return null;
        }

        private void OnItemSpawned(Item item)
        {
            if (item == null) return;
            // A repeated spawn for the same Guid overwrites the stored scene id.
            ItemSceneMap[item.InstanceGuid] = item.Scene.Id;
        }

        private void OnItemDestroyed(Item item)
        {
            if (item == null) return;
            ItemSceneMap.Remove(item.InstanceGuid);
        }
    }
}
