/*
 * Holds one terrain tile's copy of a shader material together with its splat, regrowth and layer
 * textures, and binds them to that material. The constructor that takes arguments loads and clones
 * the material at once. BuildTextures then makes the splat map through the subclass and a blank
 * regrowth map, and Apply pushes every texture plus the tile's world offset into the material.
 * Regrowth edits go through SetRegrowthTime and reach the GPU only when ApplyRegrowthMap runs.
 */
using System;
using UnityEngine;
using IXNOREN.General.Rendering;

namespace IXNOREN.World {

    public abstract class TerrainMaterialBase {

        #region Constants
        protected const string KeywordOneSplat = "ONE_SPLAT";
        protected const string KeywordTwoSplat = "TWO_SPLAT";
        protected const string KeywordThreeSplat = "THREE_SPLAT";
        protected const string KeywordFourSplat = "FOUR_SPLAT";
        #endregion

        #region Abstract Properties
        /// <summary>
        /// The path to the terrain's material asset.
        /// </summary>
        public abstract string TerrainMaterialPath { get; }
        #endregion

        #region Fields
        public Material MaterialInstance;
        public Texture2D SplatMap, RegrowthMap;
        public Texture2DArray AlbedoMaps, NormalMaps, RoughnessMaps, OcclusionMaps, SlopeAdjustmentMaps;
        /// <summary>
        /// TerrainDimensions is both the regrowth map's side length in texels and the world size of
        /// one tile, which Apply uses to turn the tile indices into an offset.
        /// </summary>
        public int TerrainDimensions, TerrainIndexX, TerrainIndexZ;

        protected bool WasRegrowthUpdated = false;
        #endregion

        #region Constructors
        public TerrainMaterialBase(int terrainDimensions, int terrainIndexX, int terrainIndexZ) {
            this.TerrainDimensions = terrainDimensions;
            this.TerrainIndexX = terrainIndexX;
            this.TerrainIndexZ = terrainIndexZ;

            // Initialize runs inside this base constructor, before any subclass constructor body,
            // so a subclass's TerrainMaterialPath must not rely on fields that its own constructor
            // sets.
            Initialize();
        }

        /// <summary>
        /// This constructor skips Initialize, which leaves MaterialInstance null until a caller
        /// sets it.
        /// </summary>
        public TerrainMaterialBase() { }
        #endregion

        #region Methods
        protected virtual void Initialize() {
            var blueprint = Resources.Load<Material>(TerrainMaterialPath);
            MaterialInstance = UnityEngine.Object.Instantiate(blueprint);

        }

        /// <summary>
        /// Builds all textures for this terrain material.
        /// </summary>
        /// <returns>true if textures built, false otherwise</returns>
        public virtual bool BuildTextures(ITerrainSplatMap splatMap) {
            if (!BuildSplatMap(splatMap)) {
                Logger.Error($"Failed to build splat map for material at index ({TerrainIndexX}, {TerrainIndexZ})");
                return false;
            }

            // One single-channel float texel per tile; point filtering keeps each tile's stored
            // time from being blended with its neighbours.
            RegrowthMap = new Texture2D(TerrainDimensions, TerrainDimensions,
                TextureFormat.RFloat, false) {
                filterMode = FilterMode.Point,
                wrapMode = TextureWrapMode.Clamp
            };

            // Initial apply.
            RegrowthMap.Apply();

            // Set to true to perform an update internally.
            WasRegrowthUpdated = true;
            return true;
        }

        protected abstract bool BuildSplatMap(ITerrainSplatMap splatMap);

        /// <summary>
        /// Apply splat, textures, etc. to terrain at specified index.
        /// </summary>
        public virtual void Apply() {
            // With TerrainDimensions 128 and index (2, 3) the offset is (256, 384), and it is sent
            // below as (256, 384, 128, 0).
            var terrainX = TerrainDimensions * TerrainIndexX;
            var terrainZ = TerrainDimensions * TerrainIndexZ;

            MaterialInstance.SetTexture(ShaderIds.SplatMap, SplatMap);
            MaterialInstance.SetTexture(ShaderIds.RegrowthMap, RegrowthMap);
            MaterialInstance.SetTexture(ShaderIds.AlbedoMaps, AlbedoMaps);
            MaterialInstance.SetTexture(ShaderIds.NormalMaps, NormalMaps);
            MaterialInstance.SetTexture(ShaderIds.RoughnessMaps, RoughnessMaps);
            MaterialInstance.SetTexture(ShaderIds.OcclusionMaps, OcclusionMaps);
            MaterialInstance.SetTexture(ShaderIds.SlopeAdjustmentMaps, SlopeAdjustmentMaps);
            MaterialInstance.SetVector(ShaderIds.TerrainData, new Vector4(terrainX, terrainZ, TerrainDimensions));
        }

        /// <summary>
        /// Apply the regrowth map.
        /// </summary>
        public virtual void ApplyRegrowthMap() {
            RegrowthMap.Apply();
        }

        /// <summary>
        /// Begin regrowth for tile at local (relative to current terrain) coordinates x,z.
        /// </summary>
        public virtual void SetRegrowthTime(int localX, int localZ, float regrowthAt) {
            // localX and localZ index texels of this tile's map, so they range from 0 to
            // TerrainDimensions - 1, and the time is stored in the red channel.
            RegrowthMap.SetPixel(localX, localZ, new Color(regrowthAt, 0f, 0f, 0f));
            WasRegrowthUpdated = true;
        }
        #endregion
    }
}
