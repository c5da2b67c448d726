/*
 * One region map tile: its size, grid indices and an int grid written to its own file.
 */
using IXNOREN.World;

namespace IXNOREN.SaveLoad
{
    public sealed class RegionMapTileSection : ISaveSection
    {
        public int Dimensions;
        public int IndexX;
        public int IndexZ;

        public SaveableIntArray RegionIndexMap;
    }
}
