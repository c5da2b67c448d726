/*
 * Terrain grid save data: sizing, overall height range and a two-dimensional array of segment
 * sections.
 */
namespace IXNOREN.SaveLoad
{
    public sealed class TerrainGridSection : ISaveSection
    {
        public int WorldDimensions;
        public int TerrainsPerDimension;
        public int TerrainDimensions;
        public float MinHeight;
        public float MaxHeight;

        public TerrainSegmentSection[,] TerrainSegments;
    }
}
