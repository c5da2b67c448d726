/*
 * Keeps one tile's terrain layers in a dictionary keyed by a text id, and provides lookups,
 * counts, and saving and loading for them. SetTerrainLayerMap adds a layer with one detail
 * material per detail descriptor, and SetRegrowthMap passes a regrowth texture to every stored
 * layer. Lookups by name return null, or an empty list, when the layer is missing. Saving and
 * loading use one section per layer under the same keys.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using IXNOREN.SaveLoad;
using IXNOREN.Utils;


namespace IXNOREN.World
{
    public sealed class TerrainSegmentLayerManager : ISaveable<TerrainLayersSection>
    {
        public TerrainSegment Parent { get; private set; }

        /// <summary>
        /// Keys come from the id built in SetTerrainLayerMap or from the keys read out of a save
        /// section.
        /// </summary>
        private Dictionary<string, ManagedTerrainLayer> TerrainLayers = new Dictionary<string, ManagedTerrainLayer>();


        public TerrainSegmentLayerManager(TerrainSegment parent)
        {
            Parent = parent;
        }

        public void SetTerrainLayerMap(TerrainLayerMap layerMap)
        {
            // The id combines the region id with the layer descriptor's id. A pair already present
            // is logged and ignored, so the first map added for it stays.
            string id = layerMap.RegionId + ' ' + "-" + ' ' + layerMap.LayerDescriptor.Id;
            if (TerrainLayers.ContainsKey(id))
            {
                Logger.Warning($"Attempting to add duplicate terrain region / layer combination ({id}) to layer manager for segment ({Parent.TerrainGridIndexX}, {Parent.TerrainGridIndexZ})");
                return;
            }
            ManagedTerrainLayer target = new ManagedTerrainLayer(id, this, layerMap);

            if (!layerMap.DetailDescriptors.IsNullOrEmpty())
            {
                foreach (DetailLayerDescriptor detailDescriptor in layerMap.DetailDescriptors)
                {
                    // Null entries in the descriptor list are skipped rather than turned into
                    // materials.
                    if (detailDescriptor == null)
                    {
                        continue;
                    }

                    TerrainDetailMaterial detailMaterial = new TerrainDetailMaterial(Parent, detailDescriptor);
                    // Each detail material is handed the layer map's pixels before it is stored
                    // with the layer.
                    detailMaterial.SetLayerMapPixels(target.Map.Pixels);
                    target.DetailMaterials.Add(detailMaterial);
                }
            }

            TerrainLayers[id] = target;
        }

        public void SetRegrowthMap(Texture2D regrowthMap)
        {
            foreach (ManagedTerrainLayer target in TerrainLayers.Values)
            {
                target.SetRegrowthMap(regrowthMap);
            }
        }

        public bool ContainsLayer(string terrainLayer)
        {
            // Lookups lower-case the name first, so only keys stored in lowercase can match.
            string id = terrainLayer.ToLower();
            return TerrainLayers.ContainsKey(id);
        }

        public TerrainLayerDescriptor GetDescriptor(string terrainLayer)
        {
            string id = terrainLayer.ToLower();
            if (TerrainLayers.TryGetValue(id, out ManagedTerrainLayer target))
            {
                return target.LayerDescriptor;
            }
            return null;
        }

        public TerrainLayerMap GetLayerMap(string terrainLayer)
        {
            string id = terrainLayer.ToLower();
            if (TerrainLayers.TryGetValue(id, out ManagedTerrainLayer target))
            {
                return target.Map;
            }
            return null;
        }

        public List<TerrainDetailMaterial> GetDetailMaterials(string terrainLayer)
        {
            string id = terrainLayer.ToLower();
            if (TerrainLayers.TryGetValue(id, out ManagedTerrainLayer target))
            {
                return target.DetailMaterials;
            }
            // A missing layer yields a new empty list rather than null.
            return new List<TerrainDetailMaterial>();
        }

        public int GetLayerCount()
        {
            return TerrainLayers.Count;
        }

        public int GetDetailLayerCount()
        {
            int count = 0;
            foreach (ManagedTerrainLayer layers in TerrainLayers.Values)
            {
                count += layers.DetailMaterials.Count;
            }
            return count;
        }

        public List<string> GetAllLayerNames()
        {
            // ToList returns new lists, so callers can change them without touching the
            // dictionary.
            return TerrainLayers.Keys.ToList();
        }

        public List<ManagedTerrainLayer> GetAllLayers()
        {
            return TerrainLayers.Values.ToList();
        }

        #region Save & Load

        /// <summary>
        /// Layers are written only on world generation saves. A section entry that already exists is reused
        /// through InstantiateSection instead of being replaced outright.
        /// </summary>
        public void OnSave(TerrainLayersSection saveSection, int slot, string sceneId, SaveAction saveAction)
        {
            if (saveAction != SaveAction.WorldGeneration)
            {
                return;
            }

            using (new TimedSection("TerrainSegmentLayerManager.OnSave"))
            {
                // Section entries for layers the manager no longer holds are left in place; only
                // current layers are written.
                saveSection.TerrainLayers ??= new Dictionary<string, TerrainLayerSection>();
                foreach (KeyValuePair<string, ManagedTerrainLayer> layer in TerrainLayers)
                {
                    TerrainLayerSection layerSection = SaveUtils.InstantiateSection(saveSection.TerrainLayers.GetOrDefault(layer.Key));
                    saveSection.TerrainLayers[layer.Key] = layerSection;

                    layer.Value.OnSave(layerSection, slot, sceneId, saveAction);
                }
            }
        }

        public void OnLoad(TerrainLayersSection saveSection, int slot, string sceneId)
        {
            // A section without a layer dictionary leaves the manager unchanged.
            if (saveSection.TerrainLayers == null)
            {
                return;
            }

            foreach (KeyValuePair<string, TerrainLayerSection> kvp in saveSection.TerrainLayers)
            {
                // Loaded layers merge into the existing dictionary. A matching key reuses its
                // layer, other keys get a new one, and layers absent from the section remain.
                ManagedTerrainLayer currentLayer = TerrainLayers.GetOrDefault(kvp.Key) ?? new ManagedTerrainLayer(this);
                currentLayer.OnLoad(kvp.Value, slot, sceneId);

                TerrainLayers[kvp.Key] = currentLayer;
            }
        }

        #endregion
    }
}
