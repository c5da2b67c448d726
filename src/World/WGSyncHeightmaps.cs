/*
 * Copies the zone heightmap in the direction Sync selects, either from the CPU float array into an
 * RFloat texture or from the texture back into the array. It then optionally has the Zone re-sync
 * its baked terrain heights and meshes. Setup, TearDown and Generate are empty, so all of the work
 * happens in Apply.
 */
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.World
{
    public sealed class WGSyncHeightmaps : WGModuleBase
    {
        public enum SyncAction
        {
            None,
            CpuToGpu,
            GpuToCpu
        }

        public SyncAction Sync;

        public bool UpdateTerrainHeights;

        public bool UpdateTerrainMeshes;

        public override string Name => "Sync Heightmaps";

        public override void Setup() { }

        public override void TearDown() { }

        public override void Generate() { }

        public override void Apply()
        {
            if (Sync == SyncAction.CpuToGpu)
            {
                Logger.Info("Updating GPU heightmap from CPU ...");
                Zone.HeightMapTexture = Zone.HeightMap.FloatArrayToRFloatTexture();
            }
            else if (Sync == SyncAction.GpuToCpu)
            {
                Logger.Info("Updating CPU heightmap from GPU ...");
                Zone.HeightMapTexture.FillFloatArrayFromRFloatTexture(Zone.HeightMap, Systems.Threads);
            }

            // The copy runs first, so a GPU-to-CPU pull is already in Zone.HeightMap when
            // SyncTerrainData rebuilds from the CPU heightmap.
            if (UpdateTerrainHeights || UpdateTerrainMeshes)
            {
                Logger.Info("Syncing baked terrain data from CPU heightmap and regions ...");
                Zone.SyncTerrainData(UpdateTerrainHeights, UpdateTerrainMeshes);
            }
        }
    }
}
