/*
 * Marks terrain columns as belonging to this module's region when they fall inside a cube, sphere
 * or circle around an origin. Generate may first pick a random origin and converts it to world
 * space. It then clamps a bounding box around that origin to the module's limits and the world
 * size. The box is cut into about WorkersPerDimension tiles per axis, with one job queued per tile
 * on the shared thread pool. Each job reads terrain height per column and writes RegionKey into
 * the region map where the shape test passes. Apply can then flatten a sphere or circle region.
 */
using System;
using System.Linq;

using UnityEngine;

using IXNOREN.Utils;
using IXNOREN.World.Terraform;

namespace IXNOREN.World
{
    public sealed class WGTerrainRegionShapeModule : WGTerrainRegionModuleBase
    {
        public Vector2 MinMaxX = new Vector2(0, 1024);
        public Vector2 MinMaxY = new Vector2(0, 1024);
        public Vector2 MinMaxZ = new Vector2(0, 1024);
        public RegionShape Shape;
        public float Size;
        public Vector3 Origin;
        public bool UseRandomOrigin;
        public string ParentRegion;
        /// <summary>
        /// Square of Size, set in Generate before any job is queued, so jobs compare squared
        /// distances without a square root.
        /// </summary>
        private float SizeSq;

        public bool ModifyHeightmaps;
        public bool UseFixedOrigin = true;
        public bool FlattenHeights;

        public int WorkersPerDimension = 16;
                
        public override string Name => "Region Shape";

        /// <summary>
        /// Origin in world space, read by the jobs, so it is assigned before they are enqueued.
        /// </summary>
        public Vector3 WorldOrigin { get; private set; }

        public override void Generate()
        {
            FindOrigin();
            WorldOrigin = Zone.ZoneToWorldSpace(Origin);
            SizeSq = Size * Size;

            // Determine sampling bounds for the region
            var limitsX = MinMaxX.Add(Zone.OriginOffsetX);
            var limitsZ = MinMaxZ.Add(Zone.OriginOffsetZ);

            // Each bound is the origin plus or minus Size, cut to the module limits and the world
            // or height range, then truncated to int. For example, WorldOrigin.x 300, Size 100 and
            // X limits 0..1024 give 200..400. The Y limits take no zone offset.
            int spawnStartX = (int)Mathf.Max(WorldOrigin.x - Size, Mathf.Max(0, limitsX.x));
            int spawnEndX = (int)Mathf.Min(WorldOrigin.x + Size, Mathf.Min(Context.WorldDimensions, limitsX.y));
            int spawnStartY = (int)Mathf.Max(WorldOrigin.y - Size, Mathf.Max(0, MinMaxY.x));
            int spawnEndY = (int)Mathf.Min(WorldOrigin.y + Size, Mathf.Min(Context.MaximumTerrainHeight, MinMaxY.y));
            int spawnStartZ = (int)Mathf.Max(WorldOrigin.z - Size, Mathf.Max(0, limitsZ.x));
            int spawnEndZ = (int)Mathf.Min(WorldOrigin.z + Size, Mathf.Min(Context.WorldDimensions, limitsZ.y));

            int dimX = spawnEndX - spawnStartX;
            // Each axis is split into about WorkersPerDimension tiles, so a 200-wide span with 16
            // workers gets step 200 / 16 = 12. A span no wider than WorkersPerDimension becomes
            // one tile, and an empty span gives step 0, which is rejected below.
            int stepX = dimX > WorkersPerDimension ? dimX / WorkersPerDimension : dimX;
            int dimZ = spawnEndZ - spawnStartZ;
            int stepZ = dimZ > WorkersPerDimension ? dimZ / WorkersPerDimension : dimZ;
            if (stepX == 0 || stepZ == 0)
            {
                Logger.Error($"Invalid step size (x = {stepX} and/or z = {stepZ}) in module '{Name}' (WGTerrainRegionShapeModule)");
                return;
            }

            int jobCount = 0;
            int successCount = 0;
            // Starts run up to and including the end, and each tile is cut at the span's end. For
            // example, 200..400 in steps of 12 gives starts 200, 212, ..., 392, with a last tile
            // of 392..400. When the span is an exact multiple of the step, the final start equals
            // the end, and that tile covers no columns because jobs stop before EndX.
            for (int i = spawnStartZ; i <= spawnEndZ; i += stepZ)
            {
                for (int j = spawnStartX; j <= spawnEndX; j += stepX, jobCount++)
                {
                    int xEnd = Math.Min(j + stepX, spawnEndX);
                    int zEnd = Math.Min(i + stepZ, spawnEndZ);
                    switch (Shape)
                    {
                        case RegionShape.Cube:
                            Systems.Threads.EnqueueJob(new GenerateOverCubeJob
                            {
                                Module = this,
                                StartX = j, EndX = xEnd,
                                StartZ = i, EndZ = zEnd,
                                StartY = spawnStartY, EndY = spawnEndY,
                                OnJobComplete = (JobBase job, bool success) => successCount += success ? 1 : 0
                            });
                            break;
                        case RegionShape.Sphere:
                            Systems.Threads.EnqueueJob(new GenerateOverSphereJob
                            {
                                Module = this,
                                StartX = j, EndX = xEnd,
                                StartZ = i, EndZ = zEnd,
                                StartY = spawnStartY, EndY = spawnEndY,
                                OnJobComplete = (JobBase job, bool success) => successCount += success ? 1 : 0
                            });
                            break;
                        case RegionShape.Circle:
                            // Circle jobs take the raw MinMaxY band rather than the clamped
                            // spawnStartY..spawnEndY.
                            Systems.Threads.EnqueueJob(new GenerateOverCircleJob
                            {
                                Module = this,
                                StartX = j, EndX = xEnd,
                                StartZ = i, EndZ = zEnd,
                                MinY = (int)MinMaxY.x, MaxY = (int)MinMaxY.y,
                                OnJobComplete = (JobBase job, bool success) => successCount += success ? 1 : 0
                            });
                            break;
                    }
                }
            }

            // Sync is called before the summary, so the counts are read only after it returns.
            Systems.Threads.Sync();
            Logger.Info($"Successfully executed {successCount} / {jobCount} region shape jobs.");
        }

        private void FindOrigin()
        {
            // Without UseRandomOrigin, the configured Origin is kept as it is.
            if (!UseRandomOrigin) return;

            // Candidates come from a Poisson sampler over the module's X/Z rectangle, offset by
            // its minimum corner, so they are in zone space. If sampling fails, the origin is left
            // unchanged.
            var sampler = new UniformPoissonSampler2D(Systems.Random, 10f, MinMaxX.y - MinMaxX.x, MinMaxZ.y - MinMaxZ.x, offsetX: MinMaxX.x, offsetY: MinMaxZ.x);
            Vector3? alternateOrigin = null;
            if (!sampler.Generate()) return;
            int parentRegionKey = Systems.World.RegionMap.GetRegionKeyForId(ParentRegion);

            foreach (var point in sampler.SamplesList)
            {
                // Adding the zone origin turns the sample into a world column for the height and
                // region lookups, while Origin keeps the zone-space coordinates.
                int pointX = (int)(point.x + Zone.Origin.x);
                int pointZ = (int)(point.y + Zone.Origin.z);
                float localHeight = Systems.World.Terrain.GetHeight(pointX, pointZ);

                // Points whose terrain height lies outside MinMaxY are skipped, and the first
                // point that passes is kept as a fallback.
                if (localHeight < MinMaxY.x || localHeight > MinMaxY.y) continue;
                if (!alternateOrigin.HasValue)
                {
                    alternateOrigin = new Vector3(point.x, localHeight, point.y);
                }

                // A parent key of -1 lets the first in-band point win; otherwise the first in-band
                // point inside the parent region wins. In either case, Origin.y takes the terrain
                // height at that column.
                if (parentRegionKey == -1)
                {
                    Origin.x = point.x;
                    Origin.y = localHeight;
                    Origin.z = point.y;
                    return;
                }
                else
                {
                    if (Systems.World.RegionMap.GetRegionKeyAt(pointX, pointZ) == parentRegionKey)
                    {
                        Origin.x = point.x;
                        Origin.y = localHeight;
                        Origin.z = point.y;
                        return;
                    }
                }
            }

            // When no in-band point lies in the parent region, the first in-band point is used.
            // With no in-band points at all, the origin stays unchanged.
            if (alternateOrigin.HasValue)
            {
                Origin = alternateOrigin.Value;
            }
        }

        public override void Apply()
        {
            if (!ModifyHeightmaps) return;

            // Get bounds
            var _bounds = MathUtils.CreateBounds(MinMaxX.x + Zone.OriginOffsetX, MinMaxX.y + Zone.OriginOffsetX, MinMaxY.x, MinMaxY.y, MinMaxZ.x + Zone.OriginOffsetZ, MinMaxZ.y + Zone.OriginOffsetZ);

            // Cube regions are never flattened, even with FlattenHeights on.
            if (FlattenHeights && (Shape == RegionShape.Sphere || Shape == RegionShape.Circle))
            {
                // Flattens the circle within the zone's bounds to the height at its center.
                new FlattenOperation(FlattenType.Origin, 1f, 1f, 0, 0).Execute(Systems.World, new Circle(_bounds, (int)(Origin.x + Zone.OriginOffsetX), (int)(Origin.z + Zone.OriginOffsetZ), Size, 1));
            }
        }

        private sealed class GenerateOverCubeJob : JobBase
        {
            public WGTerrainRegionShapeModule Module;
            public int StartX, EndX, StartZ, EndZ, StartY, EndY;

            public override void Execute(System.Threading.CancellationToken cancellationToken)
            {
                // X and Z run from each start up to but excluding each end, and a column is tagged
                // when its height lies within StartY..EndY inclusive.
                for (int z = StartZ; z < EndZ; ++z)
                {
                    for (int x = StartX; x < EndX; ++x)
                    {
                        float height = Module.Systems.World.Terrain.GetHeight(x, z);
                        if (height < StartY || height > EndY) continue;
                        Module.Systems.World.RegionMap.SetRegionAt(Module.RegionKey, x, z);
                    }
                }
            }
        }

        private sealed class GenerateOverSphereJob : JobBase
        {
            public WGTerrainRegionShapeModule Module;
            public int StartX, EndX, StartZ, EndZ, StartY, EndY;

            public override void Execute(System.Threading.CancellationToken cancellationToken)
            {
                for (int z = StartZ; z < EndZ; ++z)
                {
                    for (int x = StartX; x < EndX; ++x)
                    {
                        float height = Module.Systems.World.Terrain.GetHeight(x, z);
                        if (height < StartY || height > EndY) continue;
                        // Distance is 3D, with the column's terrain height as y. For example, with
                        // origin (300, 50, 300) and Size 100, SizeSq is 10000. A column at x 360,
                        // z 380 and height 50 gives 3600 + 0 + 6400 = 10000, which is not above
                        // SizeSq, so it is tagged.
                        float dSq = MathUtils.DistanceSq(Module.WorldOrigin.x, Module.WorldOrigin.y, Module.WorldOrigin.z, x, height, z);
                        if (dSq > Module.SizeSq) continue;
                        Module.Systems.World.RegionMap.SetRegionAt(Module.RegionKey, x, z);
                    }
                }
            }
        }

        private sealed class GenerateOverCircleJob : JobBase
        {
            public WGTerrainRegionShapeModule Module;
            public int StartX, EndX, StartZ, EndZ, MinY, MaxY;

            public override void Execute(System.Threading.CancellationToken cancellationToken)
            {
                for (int z = StartZ; z < EndZ; ++z)
                {
                    for (int x = StartX; x < EndX; ++x)
                    {
                        float height = Module.Systems.World.Terrain.GetHeight(x, z);
                        if (height < MinY || height > MaxY) continue;
                        // Only horizontal distance counts here, so the circle acts as a vertical
                        // cylinder bounded by the height band.
                        float dSq = MathUtils.DistanceSq(Module.WorldOrigin.x, Module.WorldOrigin.z, x, z);
                        if (dSq > Module.SizeSq) continue;
                        Module.Systems.World.RegionMap.SetRegionAt(Module.RegionKey, x, z);
                    }
                }
            }
        }
    }
}
