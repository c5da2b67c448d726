/*
 * World-level save data: world sizing and in-memory distance, a default region id, and nested
 * terrain grid, zone map and region map sections.
 */
namespace IXNOREN.SaveLoad
{
    public sealed class ArdaSection : ISaveSection
    {
        public int WorldDimensions;
        public int TerrainsPerDimension;
        public int InMemoryDistance;
        public string DefaultRegionId;

        public TerrainGridSection TerrainGrid;
        public ZoneMapSection ZoneMap;
        public RegionMapSection RegionMap;
    }
}
