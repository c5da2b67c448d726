/*
 * One layer map tile: layer and region ids, size, grid indices, and a raw texture saved to its own
 * file.
 */
using IXNOREN.World;

namespace IXNOREN.SaveLoad
{
    public sealed class TerrainLayerMapSection : ISaveSection
    {
        public string LayerId;
        public string RegionId;
        public int Dimensions;
        public int IndexX;
        public int IndexZ;

        public SaveableTexture2DRaw Map;
    }
}
