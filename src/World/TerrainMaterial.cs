/*
 * Builds a terrain tile's material from a splat map and up to four regions, each naming a base, a
 * low-steepness and a high-steepness layer. BuildSplatMap takes the splat texture and the region
 * descriptors from a TerrainSplatMap. BuildTexturesFromRegions then looks up each region's layers
 * in the shared layer dictionary and packs their albedo, normal, roughness and occlusion maps into
 * texture arrays. Apply sets a shader keyword for the number of usable regions and a tiling vector
 * per region. Saving writes region ids and raw splat and regrowth textures, and loading resolves
 * the ids back to regions and rebuilds the arrays before applying.
 */
using UnityEngine;
using IXNOREN.General;
using IXNOREN.General.Rendering;
using IXNOREN.SaveLoad;
using IXNOREN.Utils;

namespace IXNOREN.World
{
    /// <summary>
    /// Implements ISaveable so the tile's state can be stored in and restored from a
    /// TerrainMaterialSection.
    /// </summary>
    public sealed class TerrainMaterial : TerrainMaterialBase, ISaveable<TerrainMaterialSection>
    {
        #region Terrain Material Properties

        public override string TerrainMaterialPath => "Materials/Terrain";

        /// <summary>
        /// Region slots in slice order: when every earlier region is valid, region N's three layers
        /// fill slices 3N to 3N+2 of each texture array.
        /// </summary>
        public RegionDescriptor Region0 { get; set; }
        public RegionDescriptor Region1 { get; set; }
        public RegionDescriptor Region2 { get; set; }
        public RegionDescriptor Region3 { get; set; }

        #endregion

        #region Constructors

        public TerrainMaterial(int terrainDimensions, int terrainIndexX, int terrainIndexZ)
            : base(terrainDimensions, terrainIndexX, terrainIndexZ) { }

        public TerrainMaterial() { }

        #endregion

        #region Public Methods

        protected override bool BuildSplatMap(ITerrainSplatMap splatMap)
        {
            // Only a TerrainSplatMap carries region descriptors, so any other type is logged and
            // rejected, leaving SplatMap and the regions unchanged.
            if (splatMap is not TerrainSplatMap source)
            {
                Logger.Error("Incorrect Splat Map type used in TerrainMaterial");
                return false;
            }

            SplatMap = splatMap.ToTexture2D();
            // Regions are copied before the textures are built because BuildTexturesFromRegions,
            // and later SetSplatDetails, read them from these properties.
            Region0 = source.Region0;
            Region1 = source.Region1;
            Region2 = source.Region2;
            Region3 = source.Region3;
            return BuildTexturesFromRegions();
        }

        #endregion

        #region Private Methods

        private bool BuildTexturesFromRegions()
        {
            // New sets are made on each call, so a rebuild replaces the earlier arrays instead of
            // appending to them.
            var albedoTextures = new TextureSet();
            var normalTextures = new TextureSet();
            var roughnessTextures = new TextureSet();
            var occlusionTextures = new TextureSet();

            // The && chain stops at the first region that is null or has an invalid layer, so no
            // later region adds anything even if it is valid. For example, valid Region0 and
            // Region1 with a null Region2 give six slices per array and a splat count of 2 in
            // SetSplatDetails.
            var allRegionsPopulated = PopulateTextureListsForRegion(Region0, albedoTextures, normalTextures, roughnessTextures, occlusionTextures)
                && PopulateTextureListsForRegion(Region1, albedoTextures, normalTextures, roughnessTextures, occlusionTextures)
                && PopulateTextureListsForRegion(Region2, albedoTextures, normalTextures, roughnessTextures, occlusionTextures)
                && PopulateTextureListsForRegion(Region3, albedoTextures, normalTextures, roughnessTextures, occlusionTextures);

            // Arrays are assigned from whatever slices were gathered, whether or not every region
            // was populated.
            AlbedoMaps = albedoTextures.ToTexture2DArray();
            NormalMaps = normalTextures.ToTexture2DArray();
            RoughnessMaps = roughnessTextures.ToTexture2DArray();
            OcclusionMaps = occlusionTextures.ToTexture2DArray();

            return true;
        }

        private bool PopulateTextureListsForRegion(RegionDescriptor region, TextureSet albedoTextures,
                                                   TextureSet normalTextures, TextureSet roughnessTextures,
                                                   TextureSet occlusionTextures)
        {
            if (region == null) return false;

            var baseLayer = GameManager.Instance.Layers.LayerDictionary.GetDescriptor(region?.BaseLayerId);
            var lowSteepnessLayer = GameManager.Instance.Layers.LayerDictionary.GetDescriptor(region?.LowSteepnessLayerId);
            var highSteepnessLayer = GameManager.Instance.Layers.LayerDictionary.GetDescriptor(region?.HighSteepnessLayerId);

            // All three layers are checked before anything is added, so a region adds either three
            // slices to every set or none.
            if (!IsValidTerrainLayer(baseLayer) || !IsValidTerrainLayer(lowSteepnessLayer) || !IsValidTerrainLayer(highSteepnessLayer))
            {
                return false;
            }

            // Each set gets the same order within a region (base, low steepness, high steepness),
            // so slice indices line up across albedo, normal, roughness and occlusion.
            albedoTextures.Add(baseLayer.SurfaceDescriptor.AlbedoMap);
            albedoTextures.Add(lowSteepnessLayer.SurfaceDescriptor.AlbedoMap);
            albedoTextures.Add(highSteepnessLayer.SurfaceDescriptor.AlbedoMap);

            normalTextures.Add(baseLayer.SurfaceDescriptor.NormalMap);
            normalTextures.Add(lowSteepnessLayer.SurfaceDescriptor.NormalMap);
            normalTextures.Add(highSteepnessLayer.SurfaceDescriptor.NormalMap);

            // IsValidTerrainLayer does not check roughness or occlusion maps, so these are added
            // as they are, possibly null.
            roughnessTextures.Add(baseLayer.SurfaceDescriptor.RoughnessMap);
            roughnessTextures.Add(lowSteepnessLayer.SurfaceDescriptor.RoughnessMap);
            roughnessTextures.Add(highSteepnessLayer.SurfaceDescriptor.RoughnessMap);

            occlusionTextures.Add(baseLayer.SurfaceDescriptor.OcclusionMap);
            occlusionTextures.Add(lowSteepnessLayer.SurfaceDescriptor.OcclusionMap);
            occlusionTextures.Add(highSteepnessLayer.SurfaceDescriptor.OcclusionMap);
            return true;
        }

        private bool IsValidTerrainLayer(TerrainLayerDescriptor terrainLayer)
        {
            // A layer counts as valid when its descriptor, its surface descriptor, its albedo map
            // and its normal map are all present.
            return terrainLayer?.SurfaceDescriptor?.AlbedoMap != null && terrainLayer?.SurfaceDescriptor?.NormalMap != null;
        }

        public override void Apply()
        {
            base.Apply();
            // Runs after base.Apply and writes the splat count keyword and the per-region tiling
            // vectors to MaterialInstance.
            SetSplatDetails();
        }

        private void SetSplatDetails()
        {
            // Counts regions in order up to the first missing or invalid one, matching the slices
            // gathered in BuildTexturesFromRegions.
            var splatCount = !IsPopulatedRegion(Region0) ? 0
                : !IsPopulatedRegion(Region1) ? 1
                : !IsPopulatedRegion(Region2) ? 2
                : !IsPopulatedRegion(Region3) ? 3
                : 4;
            SetSplatCount(splatCount);

            // Every non-null region gets a scale vector, even one past the splat count. A null
            // region leaves its shader property as it was.
            SetLocalSplatScale(ShaderIds.SplatScale0, Region0);
            SetLocalSplatScale(ShaderIds.SplatScale1, Region1);
            SetLocalSplatScale(ShaderIds.SplatScale2, Region2);
            SetLocalSplatScale(ShaderIds.SplatScale3, Region3);
        }

        private bool IsPopulatedRegion(RegionDescriptor region)
        {
            // Repeats the lookups and checks of PopulateTextureListsForRegion without adding
            // textures, so the splat count matches the slices that were built.
            if (region == null) return false;
            var layers = GameManager.Instance.Layers.LayerDictionary;
            return IsValidTerrainLayer(layers.GetDescriptor(region.BaseLayerId))
                && IsValidTerrainLayer(layers.GetDescriptor(region.LowSteepnessLayerId))
                && IsValidTerrainLayer(layers.GetDescriptor(region.HighSteepnessLayerId));
        }

        private void SetSplatCount(int splatCount)
        {
            // All four keywords are cleared first so that only one is enabled after each call.
            MaterialInstance.DisableKeyword(KeywordOneSplat);
            MaterialInstance.DisableKeyword(KeywordTwoSplat);
            MaterialInstance.DisableKeyword(KeywordThreeSplat);
            MaterialInstance.DisableKeyword(KeywordFourSplat);

            switch (splatCount)
            {
                case 2:
                    MaterialInstance.EnableKeyword(KeywordTwoSplat);
                    break;
                case 3:
                    MaterialInstance.EnableKeyword(KeywordThreeSplat);
                    break;
                case 4:
                    MaterialInstance.EnableKeyword(KeywordFourSplat);
                    break;
                // Counts 0 and 1 both land here, so a tile with no valid region still enables the
                // one-splat keyword.
                default:
                    MaterialInstance.EnableKeyword(KeywordOneSplat);
                    break;
            }
        }

        private void SetLocalSplatScale(int propertyId, RegionDescriptor region)
        {
            if (region == null) return;

            var baseLayer = GameManager.Instance.Layers.LayerDictionary.GetDescriptor(region.BaseLayerId);
            var lowSteepnessLayer = GameManager.Instance.Layers.LayerDictionary.GetDescriptor(region.LowSteepnessLayerId);
            var highSteepnessLayer = GameManager.Instance.Layers.LayerDictionary.GetDescriptor(region.HighSteepnessLayerId);

            // A missing layer or surface descriptor gives a tiling of 1. For example, tiling sizes
            // 4 and 2 with the high-steepness layer missing give (4, 2, 1).
            var baseScale = baseLayer?.SurfaceDescriptor?.TilingSize ?? 1;
            var lowScale = lowSteepnessLayer?.SurfaceDescriptor?.TilingSize ?? 1;
            var highScale = highSteepnessLayer?.SurfaceDescriptor?.TilingSize ?? 1;
            MaterialInstance.SetVector(propertyId, new Vector3(baseScale, lowScale, highScale));
        }

        #endregion

        #region Saving & Loading

        public void OnSave(TerrainMaterialSection saveSection, int slot, string sceneId, SaveAction saveAction)
        {
            // Dimensions, region ids and the splat map are written only on a world generation save; other save
            // actions write at most the regrowth map.
            if (saveAction == SaveAction.WorldGeneration)
            {
                saveSection.TerrainDimensions = TerrainDimensions;
                saveSection.TerrainIndexX = TerrainIndexX;
                saveSection.TerrainIndexZ = TerrainIndexZ;
                saveSection.RegionId0 = Region0?.Id;
                saveSection.RegionId1 = Region1?.Id;
                saveSection.RegionId2 = Region2?.Id;
                saveSection.RegionId3 = Region3?.Id;
                // File names include the tile indices, so each tile saves under its own names: a
                // tile at X 2, Z 5 writes Terrain_2_5_SplatMap.
                saveSection.SplatMap = new SaveableTexture2DRaw(SplatMap, slot, sceneId, $"Terrain_{TerrainIndexX}_{TerrainIndexZ}_SplatMap");
                saveSection.SplatMap.OnSave();
            }

            // Regrowth is written on any save action once it has changed, and the flag is cleared
            // so an unchanged regrowth map is not written again.
            if (WasRegrowthUpdated)
            {
                saveSection.RegrowthMap = new SaveableTexture2DRaw(RegrowthMap, slot, sceneId, $"Terrain_{TerrainIndexX}_{TerrainIndexZ}_RegrowthMap");
                saveSection.RegrowthMap.OnSave();
                WasRegrowthUpdated = false;
            }
        }

        public void OnLoad(TerrainMaterialSection saveSection, int slot, string sceneId)
        {
            // Dimensions, indices and regions are restored first because Initialize,
            // BuildTexturesFromRegions and Apply run afterwards and read them.
            TerrainDimensions = saveSection.TerrainDimensions;
            TerrainIndexX = saveSection.TerrainIndexX;
            TerrainIndexZ = saveSection.TerrainIndexZ;
            Region0 = GameManager.Instance.Regions.RegionDictionary.GetDescriptor(saveSection.RegionId0);
            Region1 = GameManager.Instance.Regions.RegionDictionary.GetDescriptor(saveSection.RegionId1);
            Region2 = GameManager.Instance.Regions.RegionDictionary.GetDescriptor(saveSection.RegionId2);
            Region3 = GameManager.Instance.Regions.RegionDictionary.GetDescriptor(saveSection.RegionId3);

            // SplatMap is read without a null check, so the section must come from a world
            // generation save.
            saveSection.SplatMap.OnLoad();
            SplatMap = saveSection.SplatMap.Texture;

            // A section with no regrowth map keeps the current RegrowthMap.
            if (saveSection.RegrowthMap != null)
            {
                saveSection.RegrowthMap.OnLoad();
                RegrowthMap = saveSection.RegrowthMap.Texture;
            }

            Initialize();
            // The arrays are rebuilt here, not through BuildSplatMap, because the splat texture is
            // loaded directly and the regions come from the region dictionary by id.
            BuildTexturesFromRegions();
            Apply();
        }

        #endregion
    }
}
