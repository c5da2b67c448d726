/*
 * Indexes terrain layer prefabs loaded through the "TerrainLayers" addressable label by lowercase
 * descriptor Id and by an integer key. The base class drives the flow: PopulateResources prepares
 * the collection, AssignMappingFromResource runs for each loaded resource, and OnDone assigns the
 * integer keys. String lookups are case-insensitive, integer lookups are range-checked, and both
 * call Refresh on the entry before returning it.
 */
using System.Collections.Generic;
using System.Linq;

namespace IXNOREN.World
{
    public sealed class TerrainLayerDictionary : IXNOREN.Utils.ResourceMapBase<UnityEngine.GameObject>
    {
        private const string TerrainLayerLabel = "TerrainLayers";

        private Dictionary<string, TerrainLayerDictionaryData> LayersMap = new Dictionary<string, TerrainLayerDictionaryData>();
        private List<TerrainLayerDictionaryData> LayersList = new List<TerrainLayerDictionaryData>();

        protected override void PopulateResources()
        {
            // New containers on each populate keep entries from an earlier load out of the new
            // mapping.
            LayersMap = new Dictionary<string, TerrainLayerDictionaryData>();
            LayersList = new List<TerrainLayerDictionaryData>();
            Resources = new IXNOREN.Utils.SimpleAddressableCollection<UnityEngine.GameObject>(new string[] { TerrainLayerLabel });
            Resources.Prepare();
        }

        protected override bool AssignMappingFromResource(IXNOREN.Utils.AddressableResource<UnityEngine.GameObject> resource)
        {
            var layerView = resource.GetGameObject()?.GetComponent<TerrainLayerView>();
            // Resources without a TerrainLayerView or without an Id are rejected.
            if (layerView == null || layerView.Descriptor?.Id == null)
            {
                return false;
            }

            var data = new TerrainLayerDictionaryData()
            {
                Descriptor = layerView.Descriptor,
                PrefabResource = resource,
            };

            // Ids are folded to lowercase, so "Grass" and "grass" collide. The first one mapped is
            // kept and each later one is logged and rejected.
            string key = data.Descriptor.Id.ToLower();

            if (LayersMap.ContainsKey(key))
            {
                Logger.Error("Duplicate key '" + key + "' specified in Terrain Layer Dictionary.");
                return false;
            }

            LayersMap[key] = data;
            return true;
        }

        protected override void OnDone()
        {
            base.OnDone();
            foreach (var pair in LayersMap)
            {
                // Keys follow the map's enumeration order. Three layers get keys 0, 1 and 2, which
                // are dense indexes into LayersList but not sorted by Id.
                pair.Value.Key = LayersList.Count;
                LayersList.Add(pair.Value);
            }
        }

        public int GetKey(string layerId)
        {
            // A null id or an unknown id returns -1, which GetMetadata(int) treats as out of
            // range.
            string key = layerId?.ToLower();
            if (key != null && LayersMap.ContainsKey(key))
            {
                return LayersMap[key].Key;
            }
            return -1;
        }

        public string GetId(int key)
        {
            return GetMetadata(key)?.Descriptor?.Id;
        }

        public UnityEngine.GameObject Instantiate(string layerId)
        {
            return GetMetadata(layerId)?.PrefabResource?.InstantiateGameObject();
        }

        public UnityEngine.GameObject GetPrefab(string layerId)
        {
            return GetMetadata(layerId)?.PrefabResource?.GetGameObject();
        }

        public TerrainLayerDescriptor GetDescriptor(string layerId)
        {
            return GetMetadata(layerId)?.Descriptor;
        }

        public TerrainLayerDescriptor GetDescriptor(int key)
        {
            return GetMetadata(key)?.Descriptor;
        }

        public TerrainLayerDictionaryData GetMetadata(string layerId)
        {
            string key = layerId?.ToLower();
            // Null, empty and unknown ids all return null.
            if (string.IsNullOrEmpty(key) || !LayersMap.ContainsKey(key))
            {
                return null;
            }

            var data = LayersMap[key];
            data.Refresh();
            return data;
        }

        public TerrainLayerDictionaryData GetMetadata(int key)
        {
            if (key < 0 || key >= LayersList.Count)
            {
                return null;
            }

            var data = LayersList[key];
            data.Refresh();
            return data;
        }

        public List<string> GetAllIds()
        {
            // The returned ids are the lowercase keys, sorted.
            var keys = LayersMap.Keys.ToList();
            keys.Sort();
            return keys;
        }
    }
}
