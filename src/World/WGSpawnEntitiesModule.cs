/*
 * Places entities for the current zone in two passes. Singletons are spawned first, one at the
 * origin of each region-shape child whose descriptor names one. Then every region key in the
 * zone's segment block gets its uniform groups and cluster groups spawned. Both group kinds take
 * positions from a Poisson-disc sampler built over the whole zone, which PreparePoissonSampler
 * narrows to points lying in the current region and inside the group's slope range.
 * GetSpawnTransform turns each 2D point into a terrain-height position with random rotation and
 * scale drawn from Context.Rng, and each region's requests go to Systems.Entities in one bulk
 * call.
 */
using System;
using System.Collections.Generic;
using IXNOREN.Entities;
using IXNOREN.Utils;
using UnityEngine;

namespace IXNOREN.World
{
    public sealed class WGSpawnEntitiesModule : WGModuleBase
    {
        /// <summary>
        /// Holds every region id from the region dictionary; filled in Setup and set back to null
        /// in TearDown.
        /// </summary>
        private List<string> RegionIds;

        public override string Name => "Spawn Entities";

        public override void Setup()
        {
            RegionIds = Systems.Regions.RegionDictionary.GetAllIds();
        }

        public override void TearDown()
        {
            RegionIds = null;
        }

        public override void Generate()
        {
            SpawnSingletons();

            // The segment block can cover several regions and each gets its own pass; sample
            // points are later kept for a region only where the region map returns that region's
            // key.
            List<int> mapRegionKeys = Systems.World.RegionMap.GetRegionKeysInSegmentBlock(
                Zone.OriginSegmentOffsetX, Zone.OriginSegmentOffsetZ, Zone.ZoneSegmentDimensions, Zone.ZoneSegmentDimensions);

            Logger.Info($"Spawning entities for {mapRegionKeys.Count} regions in zone ...");
            foreach (int mapRegionKey in mapRegionKeys)
            {
                RegionDescriptor region = Systems.World.RegionMap.GetRegionForKey(mapRegionKey);
                if (region == null)
                {
                    Logger.Info($"No region mapped to region key {mapRegionKey} ...");
                    continue;
                }

                // A region without uniform groups is skipped before its cluster loop as well, so
                // its cluster groups spawn nothing either.
                if (region.EntitySpawnGroups == null)
                {
                    Logger.Info($"Region '{region.Id}' has no entity spawn groups.");
                    continue;
                }

                Logger.Info($"Spawning entities for region '{region.Id}' ...");
                // One request list per region, shared by all of its groups and spawned in a single
                // BulkSpawnEntity call at the end of the region.
                List<SpawnEntityRequest> spawnRequests = new List<SpawnEntityRequest>();

                foreach (UniformEntitySpawnGroup spawnGroup in region.EntitySpawnGroups)
                {
                    SpawnEntitiesForUniformGroup(mapRegionKey, spawnGroup, spawnRequests);
                }

                foreach (ClusterEntitySpawnGroup spawnGroup in region.ClusterSpawnGroups)
                {
                    SpawnEntitiesForClusterGroup(mapRegionKey, spawnGroup, spawnRequests);
                }

                Systems.Entities.BulkSpawnEntity(spawnRequests, Context.CurrentScene);
            }
        }

        private void SpawnSingletons()
        {
            // The search covers the zone's GameObject hierarchy, and each module with a non-empty
            // SingletonSpawn yields one entity at its WorldOrigin, unrotated and at unit scale; a
            // missing descriptor is skipped by the null-conditional check.
            WGTerrainRegionShapeModule[] regionShapeModules = Zone.gameObject.GetComponentsInChildren<WGTerrainRegionShapeModule>();

            List<SpawnEntityRequest> spawnRequests = new();
            foreach (WGTerrainRegionShapeModule regionShapeModule in regionShapeModules)
            {
                RegionDescriptor regionDescriptor = Systems.Regions.RegionDictionary.GetDescriptor(regionShapeModule.RegionId);
                if (string.IsNullOrEmpty(regionDescriptor?.SingletonSpawn))
                {
                    continue;
                }

                spawnRequests.Add(new SpawnEntityRequest()
                {
                    EntityId = regionDescriptor.SingletonSpawn,
                    Position = regionShapeModule.WorldOrigin,
                    Rotation = Quaternion.identity,
                    Scale = Vector3.one
                });
            }

            Systems.Entities.BulkSpawnEntity(spawnRequests, Context.CurrentScene);
        }

        private void SpawnEntitiesForUniformGroup(int regionMapKey, UniformEntitySpawnGroup spawnGroup, List<SpawnEntityRequest> spawnRequests)
        {
            if (spawnGroup == null || spawnGroup.EntitySpawns == null || spawnGroup.EntitySpawns.Count == 0)
            {
                return;
            }

            spawnGroup.Prepare();
            (UniformPoissonSampler2D sampler, int spawnCount) = PreparePoissonSampler(
                regionMapKey,
                 spawnGroup.MinSpawnDistance,
                 spawnGroup.MaxSpawnDistance,
                 spawnGroup.MinMaxSlope.x,
                 spawnGroup.MinMaxSlope.y,
                 spawnGroup.LimitSpawnCount,
                 spawnGroup.MaxSpawns);

            // Reserves room for one request per sample before the loop adds them; a null spawn
            // draw just leaves that slot unused.
            spawnRequests.Capacity = spawnRequests.Count + spawnCount;

            Logger.Info($"Spawning {spawnCount} entities ...");

            for (int i = 0; i < spawnCount; i++)
            {
                // Each sample draws one spawn entry; when the draw returns null, the sample point
                // is used up without a request, so fewer than spawnCount entities may result.
                RegionEntitySpawnData spawn = spawnGroup.GetRandomSpawn(Context.Rng);
                Vector2 samplePoint = sampler.SamplesList[i];

                if (spawn != null)
                {
                    GetSpawnTransform(spawn, samplePoint, out Vector3 position, out Vector3 scale, out Quaternion rotation);
                    spawnRequests.Add(new SpawnEntityRequest()
                    {
                        EntityId = spawn.EntityId,
                        Position = position,
                        Rotation = rotation,
                        Scale = scale,
                        IsPersistent = Systems.Entities.EntityDictionary.IsPersistent(spawn.EntityId)
                    });
                }
            }
        }

        private void SpawnEntitiesForClusterGroup(int regionMapKey, ClusterEntitySpawnGroup spawnGroup, List<SpawnEntityRequest> spawnRequests)
        {
            if (spawnGroup == null)
            {
                return;
            }

            spawnGroup.Prepare();
            (UniformPoissonSampler2D sampler, int spawnCount) = PreparePoissonSampler(
                regionMapKey,
                spawnGroup.MinSpawnDistance,
                spawnGroup.MaxSpawnDistance,
                spawnGroup.MinMaxSlope.x,
                spawnGroup.MinMaxSlope.y,
                spawnGroup.LimitClusterCount,
                spawnGroup.MaxClusters);

            // Reserves room only for the cluster centres; the ring members added below can grow
            // the list past this capacity.
            spawnRequests.Capacity = spawnRequests.Count + spawnCount;

            Logger.Info($"Spawning {spawnCount} entity clusters ...");

            for (int i = 0; i < spawnCount; i++)
            {
                // Each cluster sits on one filtered sample point, with an optional centre entity
                // on the point and a ring of annulus entities around it; a null cluster draw skips
                // the point entirely.
                ClusterSpawnData cluster = spawnGroup.GetRandomCluster(Context.Rng);
                Vector2 samplePoint = sampler.SamplesList[i];

                if (cluster == null)
                {
                    continue;
                }

                RegionEntitySpawnData centerSpawn = cluster.GetRandomCenterSpawn(Context.Rng);
                if (centerSpawn != null)
                {
                    GetSpawnTransform(centerSpawn, samplePoint, out Vector3 position, out Vector3 scale, out Quaternion rotation);
                    spawnRequests.Add(new SpawnEntityRequest()
                    {
                        EntityId = centerSpawn.EntityId,
                        Position = position,
                        Rotation = rotation,
                        Scale = scale,
                        IsPersistent = Systems.Entities.EntityDictionary.IsPersistent(centerSpawn.EntityId)
                    });
                }

                // The ring size is drawn inclusively between the cluster's min and max annulus
                // counts; a count of 0 places no ring.
                int annulusSpawnCount = Context.Rng.NextInclusiveRange(cluster.MinAnnulusSpawnCount, cluster.MaxAnnulusSpawnCount);
                if (annulusSpawnCount != 0)
                {
                    // The step is two PI over the count, so the ring covers a full circle
                    // starting at a random offset; for example 4 spawns are 90 degrees apart
                    // across 360 degrees.
                    float avgAngle = 2f * Mathf.PI / annulusSpawnCount;
                    float randomAngleOffset = Context.Rng.NextFloat() * Mathf.PI;
                    for (int j = 0; j < annulusSpawnCount; j++)
                    {
                        RegionEntitySpawnData spawn = cluster.GetRandomAnnulusSpawn(Context.Rng);
                        if (spawn == null)
                        {
                            continue;
                        }

                        Vector2 dir = MathUtils.AngleToDir(randomAngleOffset + j * avgAngle);
                        // Example: a count of 3 gives a step of about 2.094 radians, and with
                        // offset 0.5 the members sit at 0.5, 2.594 and 4.689 radians, each between
                        // InnerRadius and OuterRadius from the centre. Ring positions are not
                        // filtered against region or slope.
                        float distance = Context.Rng.NextInclusiveRange(cluster.InnerRadius, cluster.OuterRadius);
                        Vector2 pos = samplePoint + dir * distance;

                        GetSpawnTransform(spawn, pos, out Vector3 position, out Vector3 scale, out Quaternion rotation);
                        spawnRequests.Add(new SpawnEntityRequest()
                        {
                            EntityId = spawn.EntityId,
                            Position = position,
                            Rotation = rotation,
                            Scale = scale,
                            IsPersistent = Systems.Entities.EntityDictionary.IsPersistent(spawn.EntityId)
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Samples the whole zone square, offset to the zone origin, then removes points outside
        /// the region or slope range. The count caps the spawns: with limitSpawnCount set,
        /// maxSpawns 50 over 120 surviving points gives 50, a limit of 200 over the same points
        /// stays 120, and no limit gives 120. So SamplesList[i] stays in range for every i below
        /// the count.
        /// </summary>
        private (UniformPoissonSampler2D sampler, int spawnCount) PreparePoissonSampler(int regionMapKey, float minSpawnDistance, float maxSpawnDistance, float minSlope, float maxSlope, bool limitSpawnCount, int maxSpawns)
        {
            UniformPoissonSampler2D poisson = new UniformPoissonSampler2D(Context.Rng, minSpawnDistance, maxSpawnDistance, Zone.ZoneDimensions, Zone.ZoneDimensions, Zone.OriginOffsetX, offsetY: Zone.OriginOffsetZ);
            poisson.Generate();

            RemoveInvalidSpawnPoints(poisson.SamplesList, regionMapKey, minSlope, maxSlope);

            int spawnCount = Math.Min(limitSpawnCount ? maxSpawns : poisson.SamplesList.Count, poisson.SamplesList.Count);
            return (poisson, spawnCount);
        }

        private void GetSpawnTransform(RegionEntitySpawnData spawn, Vector2 samplerPointXZ, out Vector3 position, out Vector3 scale, out Quaternion rotation)
        {
            // Three Context.Rng draws happen in a fixed order (yaw, pitch, then scale), so
            // reordering them changes every later value drawn from the same generator state.
            float yaw = spawn.GetRandomYaw((float)Context.Rng.NextDouble());
            float pitch = spawn.GetRandomPitch((float)Context.Rng.NextDouble());
            // The point's y component is world Z; terrain height is looked up at the point
            // truncated to whole units.
            position = new Vector3(samplerPointXZ.x, Systems.World.Terrain.GetHeight((int)samplerPointXZ.x, (int)samplerPointXZ.y), samplerPointXZ.y);
            scale = spawn.GetRandomScale((float)Context.Rng.NextDouble());
            rotation = Quaternion.Euler(pitch, yaw, 0f);
        }

        private void RemoveInvalidSpawnPoints(List<Vector2> spawnPoints, int regionMapKey, float minSlope, float maxSlope)
        {
            RegionMap regionMap = Systems.World.RegionMap;

            // Walks from the end so that a removal at i does not disturb entries below i that are
            // still to be checked.
            for (int i = spawnPoints.Count - 1; i >= 0; i--)
            {
                Vector2 point = spawnPoints[i];
                if (regionMap.GetRegionKeyAt(point.x, point.y) != regionMapKey)
                {
                    spawnPoints.RemoveUnorderedAt(i);
                    continue;
                }

                // slope must not be outside the slope range for the spawn group
                float slope = Systems.World.Terrain.GetSteepness((int)point.x, (int)point.y);
                // Both slope bounds are inclusive: a point exactly at the min or max slope is
                // kept.
                if (slope < minSlope || slope > maxSlope)
                {
                    spawnPoints.RemoveUnorderedAt(i);
                    continue;
                }
            }
        }

        public override void Apply() { }
    }
}
