/*
 * Height data for one terrain segment: size, segment grid indices and a SaveableFloatArray
 * heightmap.
 */
using IXNOREN.SaveLoad.SaveObjects;
using IXNOREN.World;

namespace IXNOREN.SaveLoad
{
    public sealed class TerrainHeightDataSection : ISaveSection
    {
        public int Dimensions;
        public int SegmentIndexX;
        public int SegmentIndexZ;

        public SaveableFloatArray LocalHeightmap;
    }
}
