/*
 * Stores region id strings beside a two-dimensional grid of region map tile sections.
 */
using System.Collections.Generic;

namespace IXNOREN.SaveLoad
{
    public sealed class RegionMapSection : ISaveSection
    {
        public List<string> RegionIdMap;
        public RegionMapTileSection[,] Tiles;
    }
}
