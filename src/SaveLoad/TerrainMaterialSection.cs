/*
 * Per-terrain material save data: splat and regrowth maps as raw textures, plus size and grid
 * indices.
 */
namespace IXNOREN.SaveLoad
{
    public sealed class TerrainMaterialSection : ISaveSection
    {
        public SaveableTexture2DRaw SplatMap;
        public SaveableTexture2DRaw RegrowthMap;
        public int TerrainDimensions;
        public int TerrainIndexX;
        public int TerrainIndexZ;

        /// <summary>
        /// Four region id slots, stored as separate string fields.
        /// </summary>
        public string RegionId0;
        public string RegionId1;
        public string RegionId2;
        public string RegionId3;
    }
}
