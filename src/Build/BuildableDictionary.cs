using System.Collections.Generic;
using IXNOREN.Entities;
using IXNOREN.Utils;

namespace IXNOREN.Build
{
	/// <summary>
	/// BuildableDictionary gets the list of buildable entityIds from the EntityDictionary and filters them accordingly.
	/// </summary>
	public sealed class BuildableDictionary
	{
		/// <summary>
		/// Maps each build set to lowercase-insensitive lookups of entity ids. The HashSet drops
		/// duplicate ids within a set.
		/// </summary>
		private Dictionary<BuildSet, HashSet<string>> BuildableSetMap = new Dictionary<BuildSet, HashSet<string>>();
		private EntityDictionary EntityDictionary;

		/// <summary>
		/// Populates each buildable set from the metadata in the entity dictionary.
		/// </summary>
		public void Populate(EntityDictionary entities)
		{
			EntityDictionary = entities;
			// A fresh map on each call, so calling Populate again replaces the earlier sets
			// instead of merging with them.
			BuildableSetMap = new Dictionary<BuildSet, HashSet<string>>();

			// On empty or null metadata the map stays empty, and every set query then returns an
			// empty list.
			List<EntityDictionaryData> allMetadata = EntityDictionary.GetAllMetadata();
			if (allMetadata.IsNullOrEmpty())
			{
				Logger.Warning("BuildableDictionary failed to retrieve any Entity metadata objects.");
				return;
			}

			foreach (EntityDictionaryData metadata in allMetadata)
			{
				if (metadata.IsBuildable)
				{
					if (!BuildableSetMap.ContainsKey(metadata.BuildSet))
					{
						BuildableSetMap[metadata.BuildSet] = new HashSet<string>();
					}

					BuildableSetMap[metadata.BuildSet].Add(metadata.Id);
				}
			}

			foreach (KeyValuePair<BuildSet, HashSet<string>> pair in BuildableSetMap)
			{
				Logger.Info($"Loaded {pair.Value.Count} buildable entities from '{pair.Key}' set.");
			}
		}

		/// <summary>
		/// Retrieves all buildable gameObjects in the specified set.
		/// </summary>
		/// <returns>A copy of the list requested.</returns>
		public List<EntityDictionaryData> GetAllBuildableEntitiesInSet(BuildSet set)
		{
			List<EntityDictionaryData> entities = new List<EntityDictionaryData>();

			if (!BuildableSetMap.ContainsKey(set))
			{
				return entities;
			}

			// Ids whose metadata can no longer be resolved are skipped quietly, so the list may be
			// shorter than the set.
			foreach (string entityId in BuildableSetMap[set])
			{
				EntityDictionaryData metadata = GetMetadata(entityId);
				if (metadata != null)
				{
					entities.Add(metadata);
				}
			}

			return entities;
		}

		public BuildableDescriptor GetSharedDescriptor(string id)
		{
			// Returns the component on the prefab resource itself, shared by every instance, so
			// changes to it affect all of them.
			return GetMetadata(id)?.PrefabResource?.Resource?.GetComponent<BuildableDescriptor>();
		}

		private EntityDictionaryData GetMetadata(string id)
		{
			// Ids are lowercased before lookup, so callers may pass any casing. Null or empty ids
			// return null.
			string lowerCaseId = id?.ToLower();
			if (string.IsNullOrEmpty(lowerCaseId))
			{
				return null;
			}

			return EntityDictionary.GetMetadata(lowerCaseId);
		}
	}
}
