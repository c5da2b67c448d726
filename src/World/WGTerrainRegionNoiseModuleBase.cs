/*
 * Paints a region into the region map wherever a subclass's noise, sampled at the terrain surface,
 * falls inside up to four cutoff bands. Generate picks the band test, computes the shape centre
 * and a clipped sample box, and lets the subclass prepare its noise for that box. It then runs a
 * shape-specific job, either as many queued chunk jobs or as one job on the calling thread,
 * depending on ThreadSafe. The jobs read module state (ZoneOrigin, IsInBands, RegionKey, Size)
 * that Generate sets before any job starts. Each job writes one region cell per matching column.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using IXNOREN.Utils;
using Logger = IXNOREN.Logger;

namespace IXNOREN.World
{
    public abstract class WGTerrainRegionNoiseModuleBase : WGTerrainRegionModuleBase
    {
        /// <summary>
        /// Selects the job type that filters the sample box; a value not matched by the Sphere,
        /// Cube or Circle cases runs no job at all.
        /// </summary>
        public RegionShape Shape;
        /// <summary>
        /// The X and Z limits are relative to the zone offset, which Generate adds. The Y limit is
        /// used as is and compared against terrain height.
        /// </summary>
        public Vector2 MinMaxX = new Vector2(0f, 1024f);
        public Vector2 MinMaxY = new Vector2(0f, 1024f);
        public Vector2 MinMaxZ = new Vector2(0f, 1024f);

        /// <summary>
        /// Half-extent around ZoneOrigin: it bounds the sample box on every axis and is the
        /// distance limit for the Sphere and Circle shapes.
        /// </summary>
        public float Size;
        /// <summary>
        /// Offset from Zone.Origin; their sum is the shape centre stored in ZoneOrigin.
        /// </summary>
        public Vector3 Origin;
        
        /// <summary>
        /// Each band is a range of noise values with x as the low end and y as the high end.
        /// CutoffBand1 is always used; the nullable bands are used only when they hold a value.
        /// </summary>
        public Vector2 CutoffBand1 = new Vector2(0, 1);
        public Vector2? CutoffBand2 = null;
        public Vector2? CutoffBand3 = null;
        public Vector2? CutoffBand4 = null;

        private Vector3 ZoneOrigin;
        private List<Vector2> ValidCutoffBands;
        private delegate bool IsInBandsFunction(float value);
        /// <summary>
        /// Points to the IsInBands variant that matches the band count; FetchValidCutoffBands
        /// chooses it before any job runs.
        /// </summary>
        private IsInBandsFunction IsInBands;
        
        /// <summary>
        /// Target number of chunks along X and along Z on the threaded path.
        /// </summary>
        public int WorkersPerDimension = 16;

        /// <summary>
        /// When false, SampleNoise is only called from a single job running on the calling thread.
        /// </summary>
        protected abstract bool ThreadSafe { get; }

        /// <summary>
        /// Called once per Generate with the clipped box, before any SampleNoise call.
        /// </summary>
        protected abstract void PrepareNoise(int startX, int endX, int startY, int endY, int startZ, int endZ);
        protected abstract float SampleNoise(float x, float y, float z);

        public override void Generate()
        {
            // Bands are resolved first; on failure Generate stops without touching the region map.
            if (!FetchValidCutoffBands()) {
                Logger.Error($"Error fetching cutoff bands for {nameof(WGTerrainRegionNoiseModuleBase)}.");
                return;
            }

            // Stored on the module because every job reads it for its distance test.
            ZoneOrigin = Origin + Zone.Origin;
            
            Vector2 xBounds = MinMaxX + new Vector2(Zone.OriginOffsetX, Zone.OriginOffsetX);
            Vector2 zBounds = MinMaxZ + new Vector2(Zone.OriginOffsetZ, Zone.OriginOffsetZ);
            // Example: Origin (100,0,100), a zero Zone.Origin, Size 50, zero zone offsets, MinMaxX
            // (0,1024) and WorldDimensions of at least 150. These give startX = max(50, 0) = 50
            // and endX = min(150, 1024) = 150. The int casts truncate any fraction.
            int startX = (int) Mathf.Max(ZoneOrigin.x - Size, Mathf.Max(0, xBounds.x));
            int endX = (int)Mathf.Min(ZoneOrigin.x + Size, Mathf.Min(Context.WorldDimensions, xBounds.y));
            int startY = (int) Mathf.Max(ZoneOrigin.y - Size, Mathf.Max(0, MinMaxY.x));
            // Y is clipped to MaximumTerrainHeight. The jobs compare surface height against this
            // range rather than iterating over it.
            int endY = (int)Mathf.Min(ZoneOrigin.y + Size, Mathf.Min(Context.MaximumTerrainHeight, MinMaxY.y));
            int startZ = (int) Mathf.Max(ZoneOrigin.z - Size, Mathf.Max(0, zBounds.x));
            int endZ = (int) Mathf.Min(ZoneOrigin.z + Size, Mathf.Min(Context.WorldDimensions, zBounds.y));
            
            PrepareNoise(startX, endX, startY, endY, startZ, endZ);

            if (ThreadSafe) {
                RunMultiThreaded(startX, endX, startY, endY, startZ, endZ);
            } else {
                RunSingleThreaded(startX, endX, startY, endY, startZ, endZ);
            }
        }

        private void RunMultiThreaded(int startX, int endX, int startY, int endY, int startZ, int endZ)
        {
            int zoneWidth = endX - startX;
            int zoneHeight = endZ - startZ;
            
            // Chunk width is the span divided by WorkersPerDimension, but at least 1. A span of
            // 1024 with 16 workers gives 64-wide chunks; a span of 10 gives 10 / 16 = 0, which is
            // raised to 1.
            int xPerThread = Math.Max(1, zoneWidth / WorkersPerDimension);
            int yPerThread = Math.Max(1, zoneHeight / WorkersPerDimension);
            
            // Chunks cover [sx, ex) in X and [sz, ez) in Z, so no two jobs visit the same column.
            // Every chunk gets the full Y range.
            for (int sz = startZ; sz <= endZ; sz += yPerThread) {
                for (int sx = startX; sx <= endX; sx += xPerThread) {
                    // The last chunk in each row is clamped to endX, so it may be narrower than
                    // the others.
                    int ex = Math.Min(sx + xPerThread, endX);
                    int ez = Math.Min(sz + yPerThread, endZ);

                    // Each shape enqueues its own job for this chunk on the threaded path.
                    switch (Shape) {
                        case RegionShape.Sphere:
                            Systems.Threads.EnqueueJob(new GenerateOverSphereJob() {
                                Module = this, 
                                StartX = sx, 
                                EndX = ex, 
                                StartZ = sz, 
                                EndZ = ez
                                ,StartY = startY,
                                EndY = endY
                            });
                            break;
                        case RegionShape.Cube:
                            Systems.Threads.EnqueueJob(new GenerateOverCubeJob() {
                                Module = this, 
                                StartX = sx, 
                                EndX = ex, 
                                StartZ = sz, 
                                EndZ = ez
                                ,StartY = startY,
                                EndY = endY
                            });
                            break;
                        case RegionShape.Circle:
                            Systems.Threads.EnqueueJob(new GenerateOverCircleJob() {
                                Module = this, 
                                StartX = sx, 
                                EndX = ex, 
                                StartZ = sz, 
                                EndZ = ez
                                ,StartY = startY,
                                EndY = endY
                            });
                            break;
                    }
                }
            }
            
            Systems.Threads.Sync();
        }

        /// <summary>
        /// Runs the whole box as one job on the calling thread. The token passed is
        /// CancellationToken.None, and the jobs never read it.
        /// </summary>
        private void RunSingleThreaded(int startX, int endX, int startY, int endY, int startZ, int endZ)
        {
            switch (Shape) {
                case RegionShape.Cube:
                    new GenerateOverCubeJob() {
                        Module = this, 
                        StartX = startX, 
                        EndX = endX, 
                        StartZ = startZ, 
                        EndZ = endZ, 
                        StartY = startY,
                        EndY = endY
                    }.Execute(CancellationToken.None);
                    break;
                case RegionShape.Sphere:
                    new GenerateOverSphereJob() {
                        Module = this, 
                        StartX = startX, 
                        EndX = endX, 
                        StartZ = startZ, 
                        EndZ = endZ, 
                        StartY = startY,
                        EndY = endY
                    }.Execute(CancellationToken.None);
                    break;
                case RegionShape.Circle:
                    new GenerateOverCircleJob() {
                        Module = this, 
                        StartX = startX, 
                        EndX = endX, 
                        StartZ = startZ, 
                        EndZ = endZ,
                        StartY = startY,
                        EndY = endY
                    }.Execute(CancellationToken.None);
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the band list from the current fields on each Generate, so edits between runs
        /// are picked up. Because CutoffBand1 is always added, the count ends between 1 and 4.
        /// </summary>
        private bool FetchValidCutoffBands()
        {
            ValidCutoffBands = new List<Vector2>(4) {
                CutoffBand1,
            };

            if (CutoffBand2.HasValue) {
                ValidCutoffBands.Add(CutoffBand2.Value);
            }
            if (CutoffBand3.HasValue) {
                ValidCutoffBands.Add(CutoffBand3.Value);
            }
            if (CutoffBand4.HasValue) {
                ValidCutoffBands.Add(CutoffBand4.Value);
            }

            switch (ValidCutoffBands.Count) {
                case 1:
                    IsInBands = IsInBands1;
                    break;
                case 2:
                    IsInBands = IsInBands2;
                    break;
                case 3:
                    IsInBands = IsInBands3;
                    break;
                case 4:
                    IsInBands = IsInBands4;
                    break;
                default:
                    Logger.Error($"Unhandled number of noise cutoff bands in {nameof(WGTerrainRegionNoiseModuleBase)}.");
                    return false; 
            }

            return true;
        }
        
        /// <summary>
        /// A single band uses strict comparisons, so a value equal to either end is outside it.
        /// With band (0.2, 0.6), 0.2 fails and 0.3 passes.
        /// </summary>
        private bool IsInBands1(float value) => value > ValidCutoffBands[0].x && value < ValidCutoffBands[0].y;

        /// <summary>
        /// With two or more bands, the ends are inclusive and a value lying in any band passes.
        /// With bands (0, 0.2) and (0.8, 1), 0.5 fails while 0.2 and 0.9 pass.
        /// </summary>
        private bool IsInBands2(float value) =>
            (value >= ValidCutoffBands[0].x && value <= ValidCutoffBands[0].y) ||
                (value >= ValidCutoffBands[1].x && value <= ValidCutoffBands[1].y)
            ;

        private bool IsInBands3(float value) =>
            (value >= ValidCutoffBands[0].x && value <= ValidCutoffBands[0].y) ||
            (value >= ValidCutoffBands[1].x && value <= ValidCutoffBands[1].y) ||
            (value >= ValidCutoffBands[2].x && value <= ValidCutoffBands[2].y)
        ;

        private bool IsInBands4(float value) =>
            (value >= ValidCutoffBands[0].x && value <= ValidCutoffBands[0].y) ||
            (value >= ValidCutoffBands[1].x && value <= ValidCutoffBands[1].y) ||
            (value >= ValidCutoffBands[2].x && value <= ValidCutoffBands[2].y) ||
            (value >= ValidCutoffBands[3].x && value <= ValidCutoffBands[3].y)
            ;
        
        /// <summary>
        /// Tests each column in its chunk against only the box and height limits, so the cube is
        /// the clipped sample box itself.
        /// </summary>
        private sealed class GenerateOverCubeJob : JobBase {
            public int StartX;
            public int EndX;

            public int StartZ;
            public int EndZ;
            
            public int StartY;
            public int EndY;
            
            public WGTerrainRegionNoiseModuleBase Module;
            public override void Execute(CancellationToken cancellationToken)
            {
                // End bounds are exclusive, so columns at EndX or EndZ are left out.
                for (var zi = StartZ; zi < EndZ; zi++) {
                    for (var xi = StartX; xi < EndX; xi++) {
                        // Height comes from the terrain at this column, so noise is sampled only
                        // at the surface and the result is a 2D region assignment.
                        float yi = Module.Systems.World.Terrain.GetHeight(xi, zi);
                        // Inclusive Y test: columns whose surface lies outside [StartY, EndY] are
                        // skipped.
                        if (yi < StartY || yi > EndY) {
                            continue;
                        }
                        float value = Module.SampleNoise(xi, yi, zi);
                        if (Module.IsInBands(value)) {
                            // Each job writes only cells inside its own chunk.
                            Module.Systems.World.RegionMap.SetRegionAt(Module.RegionKey, xi, zi);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Like the cube job, but it also drops columns whose surface point lies farther than Size
        /// from ZoneOrigin in 3D.
        /// </summary>
        private sealed class GenerateOverSphereJob : JobBase {
            public int StartX;
            public int EndX;

            public int StartZ;
            public int EndZ;
            
            public int StartY;
            public int EndY;

            public WGTerrainRegionNoiseModuleBase Module;
            public override void Execute(CancellationToken cancellationToken)
            {
                // Computed once per job; the distance test compares against Size squared.
                float sizeSquare = Module.Size * Module.Size;
                for (var zi = StartZ; zi < EndZ; zi++) {
                    for (var xi = StartX; xi < EndX; xi++) {
                        float yi = Module.Systems.World.Terrain.GetHeight(xi, zi);
                        if (yi < StartY || yi > EndY) {
                            continue;
                        }
                        if (MathUtils.DistanceSq(Module.ZoneOrigin.x, Module.ZoneOrigin.y, Module.ZoneOrigin.z, xi, yi, zi) > sizeSquare) {
                            continue;
                        }
                        float value = Module.SampleNoise(xi, yi, zi);
                        if (Module.IsInBands(value)) {
                            Module.Systems.World.RegionMap.SetRegionAt(Module.RegionKey, xi, zi);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Like the sphere job, but the distance test uses only the X and Z coordinates, so the
        /// height limits alone restrict Y.
        /// </summary>
        private sealed class GenerateOverCircleJob : JobBase {
            public int StartX;
            public int EndX;
            public int StartZ;
            public int EndZ;
            
            public int StartY;
            public int EndY;
            
            public WGTerrainRegionNoiseModuleBase Module;
            public override void Execute(CancellationToken cancellationToken)
            {
                float sizeSquare = Module.Size * Module.Size;
                for (var zi = StartZ; zi < EndZ; zi++) {
                    for (var xi = StartX; xi < EndX; xi++) {
                        float yi = Module.Systems.World.Terrain.GetHeight(xi, zi);
                        if (yi < StartY || yi > EndY) {
                            continue;
                        }
                        
                        if (MathUtils.DistanceSq(Module.ZoneOrigin.x, Module.ZoneOrigin.z, xi, zi) > sizeSquare) {
                            continue;
                        }
                        float value = Module.SampleNoise(xi, yi, zi);
                        if (Module.IsInBands(value)) {
                            Module.Systems.World.RegionMap.SetRegionAt(Module.RegionKey, xi, zi);
                        }
                    }
                }
            }
        }
    }
}
