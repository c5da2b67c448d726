/*
 * Records which points of one terrain segment belong to one region for a given terrain layer, as a
 * square row-major Color mask that callers fill through SetPositionInLayer. The full constructor
 * allocates the mask, and Initialize copies the layer's detail descriptors and the region id.
 * OnSave writes the mask to a texture file with its layer id and segment indices, but only during
 * world generation. OnLoad rebuilds the same state by resolving the layer from the global layer
 * dictionary and reading the pixels back.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;
using Vector3 = UnityEngine.Vector3;
using Vector2 = UnityEngine.Vector2;
using Color = UnityEngine.Color;
using Object = UnityEngine.Object;
using System.Collections.Generic;
using Newtonsoft.Json.Serialization;
using Sirenix.OdinInspector;
using IXNOREN.SaveLoad;
using IXNOREN.Utils;

namespace IXNOREN.World
{
    public sealed class TerrainLayerMap : ISaveable<TerrainLayerMapSection>
    {
        public static readonly Color InRegion = Color.white;
        public static readonly Color OutRegion = Color.black;

        public string RegionId { get; private set; }
        
        public Color[] Pixels { get; private set; }


        public TerrainLayerDescriptor LayerDescriptor { get; private set; }
        
        public List<DetailLayerDescriptor> DetailDescriptors { get; private set; }
        
        public int TerrainDimensions { get; private set; }
        private int SegmentIndexX { get; set; }
        private int SegmentIndexZ { get; set; }

        #region Constructors

        public TerrainLayerMap(TerrainLayerDescriptor baseTerrainLayer, int terrainDimensions, int segmentIndexX, int segmentIndexZ, string regionId)
        {
            LayerDescriptor = baseTerrainLayer;
            TerrainDimensions = terrainDimensions;
            SegmentIndexX = segmentIndexX;
            SegmentIndexZ = segmentIndexZ;
            // Entries start as the default Color (0,0,0,0); only positions passed to
            // SetPositionInLayer become InRegion.
            Pixels = new Color[TerrainDimensions * TerrainDimensions];
            Initialize(regionId);
        }

        /// <summary>
        /// Leaves every property unset until OnLoad fills them.
        /// </summary>
        [Obsolete("Parameterless constructor is used for deserialization only.", false)]
        public TerrainLayerMap() { }

        #endregion

        
        private void Initialize(string regionId)
        {
            DetailDescriptors = LayerDescriptor.DetailDescriptors;
            RegionId = regionId;
        }
        
        
        /// <summary>
        /// Row-major index: with TerrainDimensions 64, x 3 and z 2 write entry 131. Callers must
        /// keep x and z within 0 to TerrainDimensions-1, since there is no range check here.
        /// </summary>
        public void SetPositionInLayer(int x, int z)
        {
            Pixels[z * TerrainDimensions + x] = InRegion;
        }

        #region ISaveable

        public void OnSave(TerrainLayerMapSection saveSection, int slot, string sceneId, SaveAction saveAction)
        {
            // Only a world generation save writes data; every other save action leaves the section untouched.
            if (saveAction is not SaveAction.WorldGeneration) return;
            using(new TimedSection($"{nameof(TerrainLayerMap)}.{nameof(OnSave)}"))
            {
                saveSection.LayerId = LayerDescriptor.Id;
                saveSection.RegionId = RegionId;
                saveSection.Dimensions = TerrainDimensions;
                saveSection.IndexX = SegmentIndexX;
                saveSection.IndexZ = SegmentIndexZ;
                // The file name joins the segment indices, region id and layer id, so each
                // segment, region and layer combination gets its own texture.
                saveSection.Map = new SaveableTexture2DRaw(Pixels, TerrainDimensions, TerrainDimensions, slot, sceneId, $"Terrain_{SegmentIndexX}_{SegmentIndexZ}_{RegionId}_{LayerDescriptor.Id}");
                saveSection.Map.OnSave();
            }
        }

        public void OnLoad(TerrainLayerMapSection saveSection, int slot, string sceneId)
        {
            LayerDescriptor = GameManager.Instance.Layers.LayerDictionary.GetDescriptor(saveSection.LayerId);
            TerrainDimensions = saveSection.Dimensions;
            SegmentIndexX = saveSection.IndexX;
            SegmentIndexZ = saveSection.IndexZ;
            
            // Ensure the map is loaded!
            saveSection.Map.OnLoad();
            Pixels = saveSection.Map.Texture.GetPixels();
            
            // Initialize runs last because it reads DetailDescriptors from LayerDescriptor, which
            // must already be resolved.
            Initialize(saveSection.RegionId);
        }
        
        #endregion
        
        
    }
}
