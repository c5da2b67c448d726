/*
 * Builds a case-insensitive lookup from an entity's Id to its prefab resource and spawn metadata.
 * PopulateResources collects one addressable label per EntitySet value and prepares the resource
 * collection. AssignMappingFromResource checks each prefab for an Entity component with a
 * non-empty Id and stores the data under the lowercased Id. Every keyed lookup goes through
 * GetMetadata, which lowercases the id and refreshes the entry before returning it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Mathematics;
using UnityEngine;
using IXNOREN.Entities;
using IXNOREN.Utils;
using Addressable = IXNOREN.Utils.Addressable;
using IXNOREN.Build;
using IXNOREN.World;

namespace IXNOREN.Entities
{
    public sealed class EntityDictionary : ResourceMapBase<GameObject>
    {
        /// <summary>
        /// Keys are lowercased entity Ids; values hold the prefab resource plus persistence, memory
        /// range and build data.
        /// </summary>
        private Dictionary<string, EntityDictionaryData> EntityMap = new();
        
        protected override void PopulateResources()
        {
            Logger.Info($"{nameof(EntityDictionary)}.{nameof(PopulateResources)}");
            // Clears the map so that repopulating does not keep entries from an earlier pass.
            EntityMap = new();
            EntitySet[] sets = (EntitySet[])Enum.GetValues(typeof(EntitySet));
            var labels = new List<string>(sets.Length);
            for (int i = 0; i < sets.Length; i++)
            {
                string label = Addressable.Labels.Entities.Get(sets[i]);
                // EntitySet values without a label are skipped and contribute no resources.
                if (string.IsNullOrEmpty(label) == false) { labels.Add(label); }
            }
            Resources = new SimpleAddressableCollection<GameObject>(labels.ToArray());
            Resources.Prepare();
        }

        protected override bool AssignMappingFromResource(AddressableResource<GameObject> resource)
        {
            GameObject go = resource.GetGameObject();
            var entity = go?.GetComponent<Entity>();
            // A null GameObject also lands here, because the null-conditional leaves entity null.
            if (entity == null)
            {
                Logger.Error($"{nameof(EntityDictionary)}.AssignMappinFromResource resource labeled as entity missing {nameof(Entity)} component.");
                return false;
            }
            if(string.IsNullOrEmpty(entity.Id)) 
            { 
                Logger.Error($"{nameof(EntityDictionary)}.AssignMappinFromResource resource labeled as entity missing ID.");
                return false; 
            }

            EntityDictionaryData metadata = new EntityDictionaryData
            {
                Id = entity.Id,
                PrefabResource = resource,
                IsEntityPersistent = entity.IsPersistent,
                InMemoryRange = entity.InMemoryRange
            };
            // Build fields are set here and also re-read by EntityDictionaryData.Refresh.
            BuildableDescriptor buildable = go.GetComponent<BuildableDescriptor>();
            // Prefabs without a BuildableDescriptor keep IsBuildable false and default build set
            // and type.
            if (buildable != null)
            {
                metadata.IsBuildable = true;
                metadata.BuildSet = buildable.Set;
                metadata.BuildType = buildable.BuildType;
            }

            string key = entity.Id.ToLower();
            // Duplicates are detected after lowercasing, so "Crate" and "crate" collide. The first
            // one mapped stays and the second is rejected with false.
            if (EntityMap.ContainsKey(key) == true)
            {
                Logger.Error($"Duplicate key '{key}' specified in Entity Dictionary.");
                return false;
            }
            EntityMap[key] = metadata;
            return true;
        }

        public GameObject Instantiate(string entityId)
        {
            EntityDictionaryData data = GetMetadata(entityId);
            // Returns null when the id is unknown or the entry has no prefab resource.
            return data?.PrefabResource?.InstantiateGameObject();
        }

        public GameObject GetPrefab(string entityId) 
        {
            EntityDictionaryData data = GetMetadata(entityId);
            return data?.PrefabResource?.GetGameObject();
        }

        public bool IsPersistent(string entityId)
        {
            return GetMetadata(entityId)?.IsEntityPersistent ?? false;
        }
        public WorldSegmentDistance GetInMemoryRange(string entityId)
        {
            // Unknown ids fall back to Medium, not to a default enum value.
            return GetMetadata(entityId)?.InMemoryRange ?? WorldSegmentDistance.Medium;
        }

        public EntityDictionaryData GetMetadata(string entityId)
        {
            // A null id becomes a null key and returns null at the next check.
            string key = entityId?.ToLower();
            if (string.IsNullOrEmpty(key)) { return null; }

            if (EntityMap.ContainsKey(key) == false) { return null; }

            EntityDictionaryData data = EntityMap[key];
            // Refresh runs on every lookup and its result is ignored, so an entry is returned even
            // when its resource is not yet Ready.
            data.Refresh();
            return data;
        }

        public List<string> GetAllIds()
        {
            List<string> ids = EntityMap.Keys.ToList();
            // Returns the lowercased keys in sorted order, not the original casing of the Ids.
            ids.Sort();
            return ids;
        }

        public List<EntityDictionaryData> GetAllMetadata()
        {
            // Unsorted, and unlike GetMetadata it does not refresh the entries.
            return EntityMap.Values.ToList();
        }
    }

    public sealed class EntityDictionaryData : IResourceDictionaryData
    {
        public string Id { get; set; }
        public AddressableResource<GameObject> PrefabResource { get; set; }
        public bool IsEntityPersistent { get; set; }
        public WorldSegmentDistance InMemoryRange { get; set; }

        public bool IsBuildable { get; set; }
        public BuildSet BuildSet { get; set; }
        public BuildType BuildType { get; set; }

        /// <summary>
        /// While the resource is not Ready, rereads Id and build data from the prefab whenever one
        /// is available. Id becomes null if the prefab has no Entity component, and IsBuildable is
        /// never reset to false. Returns the resource's Ready flag.
        /// </summary>
        public bool Refresh()
        {
            if (PrefabResource == null) { return false; }

            if (PrefabResource.Ready == false)
            {
                GameObject go = PrefabResource.GetGameObject();
                if (go != null)
                {
                    Id = go.GetComponent<Entity>()?.Id;
                    BuildableDescriptor buildable = go.GetComponent<BuildableDescriptor>();
                    if (buildable != null)
                    {
                        IsBuildable = true;
                        BuildSet = buildable.Set;
                        BuildType = buildable.BuildType;
                    }
                }
            }
            return PrefabResource.Ready;
        }
    }

}
