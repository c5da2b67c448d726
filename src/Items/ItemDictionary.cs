/*
 * Builds a case-insensitive index from item Id to its ItemDescriptor and prefab resource.
 * PopulateResources collects one addressable label per ItemSet value and prepares a collection for
 * them. AssignMappingFromResource then files each resource it receives under its lowered Id.
 * Lookups lower the Id the same way and refresh the entry before returning it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using IXNOREN.Utils;
using Labels = IXNOREN.Utils.Addressable.Labels;

namespace IXNOREN.Items
{
    public sealed class ItemDictionary : ResourceMapBase<GameObject>
    {
        private Dictionary<string, ItemDictionaryData> Items = new Dictionary<string, ItemDictionaryData>();

        protected override void PopulateResources()
        {
            Logger.Info("ItemDictionary.PopulateResources");

            // Starts a new index each time resources are populated, dropping earlier entries.
            Items = new Dictionary<string, ItemDictionaryData>();

            // populate with the labels of all item sets
            var itemEnumValues = (ItemSet[])Enum.GetValues(typeof(ItemSet));
            var labels = new List<string>(itemEnumValues.Length);
            for (var i = 0; i < itemEnumValues.Length; i++)
            {
                var label = Labels.Items.Get(itemEnumValues[i]);
                // ItemSet values with no label are skipped.
                if (string.IsNullOrEmpty(label)) continue;

                labels.Add(label);
            }

            Resources = new SimpleAddressableCollection<GameObject>(labels.ToArray());
            Resources.Prepare();
        }

        /// <summary>
        /// Returns false and adds nothing when the prefab has no ItemDescriptor, has an empty Id,
        /// or has a lowered Id that is already taken; the first entry for an Id wins, so "Sword"
        /// and "sword" collide.
        /// </summary>
        protected override bool AssignMappingFromResource(AddressableResource<GameObject> resource)
        {
            var descriptor = resource.GetGameObject()?.GetComponent<ItemDescriptor>();
            if (descriptor == null)
            {
                Logger.Error("ItemDictionary.AssignMappinFromResource resource labeled as item missing ItemDescriptorView.");
                return false;
            }

            if (string.IsNullOrEmpty(descriptor.Id))
            {
                Logger.Error("ItemDictionary.AssignMappinFromResource resource labeled as item missing ID.");
                return false;
            }

            var data = new ItemDictionaryData()
            {
                Descriptor = descriptor,
                PrefabResource = resource
            };

            var loweredId = data.Descriptor.Id.ToLower();
            if (Items.ContainsKey(loweredId))
            {
                Logger.Error($"Duplicate key '{loweredId}' specified in Item Dictionary.");
                return false;
            }

            Items[loweredId] = data;
            return true;
        }

        public GameObject GetPrefab(string itemId)
        {
            var metadata = GetMetadata(itemId);
            var go = metadata?.PrefabResource?.GetGameObject();
            return go;
        }
        
        public ItemDescriptor GetDescriptor(string itemId)
        {
            return GetMetadata(itemId)?.Descriptor;
        }

        public ItemDictionaryData GetMetadata(string itemId)
        {
            // Null, empty or unknown ids yield null; a found entry is returned whatever Refresh
            // reports.
            var lowerId = itemId?.ToLower();

            if (string.IsNullOrEmpty(lowerId) || !Items.ContainsKey(lowerId)) return null;

            var data = Items[lowerId];
            data.Refresh();
            return data;
        }

        public List<string> GetAllIds()
        {
            // Returns a new list of the lowered ids, sorted.
            var list = Items.Keys.ToList();
            list.Sort();
            return list;
        }
    }

    public sealed class ItemDictionaryData : IResourceDictionaryData
    {
        public AddressableResource<GameObject> PrefabResource;
        public ItemDescriptor Descriptor;

        /// <summary>
        /// While the resource is not Ready, this rereads the descriptor from its GameObject, which
        /// can set it to null; it returns false when there is no resource and otherwise the Ready
        /// state.
        /// </summary>
        public bool Refresh()
        {
            if (PrefabResource == null) return false;

            if (!PrefabResource.Ready)
            {
                var go = PrefabResource.GetGameObject();
                Descriptor = go?.GetComponent<ItemDescriptor>();
            }

            return PrefabResource.Ready;
        }
    }
}
