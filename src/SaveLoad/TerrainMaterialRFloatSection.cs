/*
 * Splat and regrowth raw textures for one terrain, with its size and grid indices, but no region
 * ids.
 */
namespace IXNOREN.SaveLoad
{
    public sealed class TerrainMaterialRFloatSection : ISaveSection
    {
        public SaveableTexture2DRaw SplatMap;
        public SaveableTexture2DRaw RegrowthMap;
        public int TerrainDimensions;
        public int TerrainIndexX;
        public int TerrainIndexZ;
    }
}
