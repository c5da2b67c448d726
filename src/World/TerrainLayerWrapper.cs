/*
 * Pairs a Unity TerrainLayer with a synced index that defaults to -1.
 */
namespace IXNOREN.World
{
    public sealed class TerrainLayerWrapper
    {
        public UnityEngine.TerrainLayer TerrainLayer;
        public int SyncedIndex = -1;
    }
}
