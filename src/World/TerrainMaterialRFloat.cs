/*
 * Drives a terrain tile material whose splat map is a TerrainSplatMapRFloat and whose texture
 * arrays come from a shared cache instead of per-tile regions. BuildSplatMap only checks the splat
 * map type and converts it to a texture. Apply fills the albedo, normal, roughness, occlusion and
 * slope adjustment arrays from the layer textures on GameManager before running the base apply.
 * Saving and loading follow TerrainMaterial but store no region ids.
 */
using UnityEngine;
using IXNOREN.SaveLoad;
using IXNOREN.Utils;

namespace IXNOREN.World
{
    public sealed class TerrainMaterialRFloat : TerrainMaterialBase, ISaveable<TerrainMaterialRFloatSection>
    {
        #region Terrain Material Properties

        public override string TerrainMaterialPath => "Materials/TerrainRFloat";

        #endregion

        #region Constructors

        public TerrainMaterialRFloat(int terrainDimensions, int terrainIndexX, int terrainIndexZ)
            : base(terrainDimensions, terrainIndexX, terrainIndexZ) { }

        public TerrainMaterialRFloat() { }

        #endregion

        #region Public Methods

        protected override bool BuildSplatMap(ITerrainSplatMap splatMap)
        {
            // Any other splat map type is logged and rejected, leaving SplatMap unchanged.
            if (splatMap is not TerrainSplatMapRFloat)
            {
                Logger.Error("Incorrect Splat Map type used in TerrainMaterialRFloat");
                return false;
            }
            
            SplatMap = splatMap.ToTexture2D();

            return true;
        }

        public override void Apply()
        {
            // Every Apply fetches the arrays from the cache again, and they are assigned before
            // base.Apply so they are already set when it runs.
            AlbedoMaps = GameManager.Instance.Layers.TerrainTextures.GetCachedAlbedoArray();
            NormalMaps = GameManager.Instance.Layers.TerrainTextures.GetCachedNormalArray();
            RoughnessMaps = GameManager.Instance.Layers.TerrainTextures.GetCachedRoughnessArray();
            OcclusionMaps = GameManager.Instance.Layers.TerrainTextures.GetCachedOcclusionArray();
            SlopeAdjustmentMaps = GameManager.Instance.Layers.TerrainTextures.GetCachedSlopeAdjustmentArray();

            base.Apply();
        }

        #endregion

        #region Saving & Loading

        public void OnSave(TerrainMaterialRFloatSection saveSection, int slot, string sceneId, SaveAction saveAction)
        {
            // Only a world generation save writes dimensions and the splat map; there are no region ids to
            // store for this material.
            if (saveAction == SaveAction.WorldGeneration)
            {
                saveSection.TerrainDimensions = TerrainDimensions;
                saveSection.TerrainIndexX = TerrainIndexX;
                saveSection.TerrainIndexZ = TerrainIndexZ;
                // Uses the same per-tile naming as TerrainMaterial, so both types write a tile's
                // files under identical names.
                saveSection.SplatMap = new SaveableTexture2DRaw(SplatMap, slot, sceneId, $"Terrain_{TerrainIndexX}_{TerrainIndexZ}_SplatMap");
                saveSection.SplatMap.OnSave();
            }

            // Regrowth is saved on any save action once it has changed, and the flag is then
            // cleared.
            if (WasRegrowthUpdated)
            {
                saveSection.RegrowthMap = new SaveableTexture2DRaw(RegrowthMap, slot, sceneId, $"Terrain_{TerrainIndexX}_{TerrainIndexZ}_RegrowthMap");
                saveSection.RegrowthMap.OnSave();
                WasRegrowthUpdated = false;
            }
        }

        public void OnLoad(TerrainMaterialRFloatSection saveSection, int slot, string sceneId)
        {
            TerrainDimensions = saveSection.TerrainDimensions;
            TerrainIndexX = saveSection.TerrainIndexX;
            TerrainIndexZ = saveSection.TerrainIndexZ;
            // The splat map is loaded without a null check, so the section must hold one from a
            // world generation save.
            saveSection.SplatMap.OnLoad();
            SplatMap = saveSection.SplatMap.Texture;
            
            if (saveSection.RegrowthMap != null)
            {
                saveSection.RegrowthMap.OnLoad();
                RegrowthMap = saveSection.RegrowthMap.Texture;
            }

            // Only Initialize and Apply run here, with no texture rebuild, because Apply pulls the
            // arrays from the cache.
            Initialize();
            Apply();
        }

        #endregion
    }
}
