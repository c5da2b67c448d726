/*
 * Terrain layer sections keyed by string, with one section per key.
 */
using System.Collections.Generic;

namespace IXNOREN.SaveLoad
{
    public sealed class TerrainLayersSection : ISaveSection
    {
        public Dictionary<string, TerrainLayerSection> TerrainLayers;
    }
}
