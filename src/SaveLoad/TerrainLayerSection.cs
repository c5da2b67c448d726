/*
 * Pairs a layer id and a managed layer id with one layer map.
 */
namespace IXNOREN.SaveLoad
{
    public sealed class TerrainLayerSection : ISaveSection
    {
        public string LayerId;
        public string ManagedLayerId;

        public TerrainLayerMapSection TerrainLayerMap;
    }
}
