/*
 * Indexes region prefabs loaded under the "Regions" addressable label by their RegionDescriptor Id
 * in lower case. PopulateResources resets the map and prepares the collection.
 * AssignMappingFromResource records one resource at a time with its descriptor. Lookups lowercase
 * the requested id as well, so matching ignores case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXNOREN.Utils;

namespace IXNOREN.World
{
	public sealed class RegionDictionary : ResourceMapBase<UnityEngine.GameObject>
	{
		private Dictionary<string, RegionDictionaryData> Regions = new Dictionary<string, RegionDictionaryData> (); 
		private const string RegionsLabel = "Regions";

		protected override void PopulateResources ()
		{
			Regions = new Dictionary<string, RegionDictionaryData> ();
			Resources = new SimpleAddressableCollection<UnityEngine.GameObject> (
				new string[] {
					RegionsLabel
				}
			);
			Resources.Prepare ();
		}

		protected override bool AssignMappingFromResource (AddressableResource<UnityEngine.GameObject> resource)
		{
			// Resources without a loaded object, without a RegionDescriptor, or with an empty Id
			// are rejected.
			RegionDescriptor descriptor = resource.GetGameObject ()?.GetComponent<RegionDescriptor> ();
			if (string.IsNullOrEmpty (descriptor?.Id)) {
				return false;
			}

			RegionDictionaryData record = new RegionDictionaryData {
				Descriptor = descriptor,	
				PrefabResource = resource
			};
			string normalizedId = record.Descriptor.Id.ToLower ();

			// The first resource with a given lowercased id is kept and later ones are logged and
			// rejected, so "Forest" and "forest" collide.
			if (Regions.ContainsKey (normalizedId)) {
				Logger.Error ($"Duplicate key '{normalizedId}' specified in Region Dictionary.");
				return false;
			}

			Regions [normalizedId] = record;
			return true;
		}

		public UnityEngine.GameObject GetPrefab (string regionId)
		{
			return GetMetadata (regionId)?.PrefabResource?.GetGameObject ();
		}

		public RegionDescriptor GetDescriptor (string regionId)
		{
			return GetMetadata (regionId)?.Descriptor;
		}

		public RegionDictionaryData GetMetadata (string regionId)
		{
			string normalizedId = regionId?.ToLower ();
			if (string.IsNullOrEmpty (normalizedId) || !Regions.ContainsKey (normalizedId)) {
				return null;
			}

			RegionDictionaryData data = Regions [normalizedId];
			// Each successful lookup refreshes the record before returning it.
			data.Refresh ();
			return data;
		}

		public List<string> GetAllIds ()
		{
			// Ids are returned lowercased and sorted.
			List<string> ids = Regions.Keys.ToList ();
			ids.Sort ();
			return ids;
		}
	}
}
