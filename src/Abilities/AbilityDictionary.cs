/*
 * Registry of ability prefabs that are loaded as addressable resources and keyed by lower-cased
 * ability id. PopulateResources collects one label for each AbilitySet value that has a non-empty
 * label, then builds and prepares the addressable collection from them. AssignMappingFromResource
 * reads a loaded resource's AbilityDescriptorView and records its descriptor together with the
 * resource. Lookups lower-case the requested id, so ids are matched regardless of case.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using IXNOREN.Utils;
using Labels = IXNOREN.Utils.Addressable.Labels;

namespace IXNOREN.Abilities
{
    public sealed class AbilityDictionary : ResourceMapBase<GameObject>
    {
        private Dictionary<string, AbilityDictionaryData> Abilities = new();

        protected override void PopulateResources()
        {
            Logger.Info("AbilityDictionary.PopulateResources");
            
            // Replacing the dictionary discards mappings from any earlier population.
            Abilities = new Dictionary<string, AbilityDictionaryData>();

            var enumValues = (AbilitySet[]) System.Enum.GetValues(typeof(AbilitySet));
            var itemTypes = new List<string>(enumValues.Length);
            for (var i = 0; i < enumValues.Length; ++i)
            {
                var path = Labels.Abilities.Get(enumValues[i]);
                // AbilitySet values without a label are skipped, so the collection may hold fewer
                // labels than there are enum values.
                if (!string.IsNullOrEmpty(path))
                {
                    itemTypes.Add(path);
                }
            }
            
            Resources = new SimpleAddressableCollection<GameObject>(itemTypes.ToArray());
            Resources.Prepare();
        }

        protected override bool AssignMappingFromResource(AddressableResource<GameObject> resource)
        {
            var descriptorView = resource.GetGameObject()?.GetComponent<AbilityDescriptorView>();
            if (descriptorView == null)
            {
                Logger.Error("AbilityDictionary.AssignMappinFromResource resource labeled as ability missing AbilityDescriptorView component.");
                return false;
            }

            if (string.IsNullOrEmpty(descriptorView.Id))
            {
                Logger.Error("AbilityDictionary.AssignMappinFromResource resource labeled as ability missing ID.");
                return false;
            }

            var data = new AbilityDictionaryData()
            {
                Descriptor = descriptorView.ToDescriptor(),
                PrefabResource = resource
            };
            
            // Lower-casing here and in GetMetadata makes "Abc" and "ABC" the same key.
            var abilityId = data.Descriptor.Id.ToLower();
            
            // For now, AL will error if AA groups are misconfigured
            if (Abilities.ContainsKey(abilityId))
            {
                // The first resource registered under an id is kept; a later duplicate is logged
                // and rejected.
                Logger.Error($"Duplicate key '{abilityId}' specified in Ability Dictionary.");
                return false;
            }
            
            Abilities[abilityId] = data;
            return true;
        }

        public GameObject GetPrefab(string abilityId)
        {
            var data = GetMetadata(abilityId);
            // Null at any step (unknown id, no resource, or no game object) yields null.
            return data?.PrefabResource?.GetGameObject();
        }

        public AbilityDescriptor GetDescriptor(string itemId)
        {
            var data = GetMetadata(itemId);
            return data?.Descriptor;
        }
        
        public AbilityDictionaryData GetMetadata(string itemId)
        {
            string key = itemId?.ToLower();
            // Null or empty ids return null rather than throwing; ToLower without arguments uses
            // the current culture.
            if (string.IsNullOrEmpty(key) || !Abilities.ContainsKey(key))
            {
                return null;
            }
            
            return Abilities[key];
        }
        
        /// <summary>
        /// Gets all available ability identifiers in the dictionary.
        /// </summary>
        /// <returns>List of all ability IDs available in the dictionary, or empty list if no abilities are registered.</returns>
        public List<string> GetAllIds()
        {
            var allIds = Abilities.Keys.ToList();
            // Each call returns a new list, sorted with the default culture-sensitive string
            // comparer.
            allIds.Sort(); // Sort alphabetically for consistent ordering
            return allIds;
        }
    }
}
