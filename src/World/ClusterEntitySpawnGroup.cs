/*
 * Holds the tunable data for spawning entities in weighted clusters. A group picks one cluster
 * definition by weight, and that cluster picks its center and annulus entity spawns from its own
 * weighted lists. Each spawn entry turns caller-supplied random numbers in [0, 1] into a scale,
 * yaw and pitch. It runs each number through an animation curve, then interpolates between its
 * stored bounds. The weighted arrays are built only in Prepare, so the group's Prepare, which also
 * prepares every cluster, has to run before any random pick and again after the lists or weights
 * change.
 */
using System;
using System.Collections.Generic;
using IXNOREN.Utils;
using UnityEngine;
using Sirenix.Serialization;

using static UnityEngine.Mathf;

namespace IXNOREN.World
{
    public sealed class ClusterEntitySpawnGroup : IRegionEntitySpawnGroup
    {
        public List<ClusterSpawnData> ClusterSpawns = new List<ClusterSpawnData>();

        public int MaxClusters = 1;

        [OdinSerialize]
        public float MinSpawnDistance = 1f;

        [OdinSerialize]
        public float MaxSpawnDistance = 10f;

        [OdinSerialize]
        public Vector2 MinMaxSlope = new Vector2(0f, 45f);

        public bool LimitClusterCount;

        public int ZeroWeight;

        /// <summary>
        /// Built by Prepare from ClusterSpawns, with each cluster's GroupWeight as its weight and
        /// ZeroWeight passed through as the third argument; it stays null until then.
        /// </summary>
        private WeightedArray<ClusterSpawnData> WeightedClusterSpawns;

        public void Prepare()
        {
            WeightedClusterSpawns = new WeightedArray<ClusterSpawnData>(ClusterSpawns, c => c.GroupWeight, ZeroWeight);

            foreach (var cluster in ClusterSpawns)
            {
                cluster.Prepare();
            }
        }

        public ClusterSpawnData GetRandomCluster(System.Random rng)
        {
            // There is no null-conditional here, unlike UniformEntitySpawnGroup.GetRandomSpawn, so
            // calling this before Prepare throws a NullReferenceException.
            return WeightedClusterSpawns.GetRandomItem(rng);
        }
    }

    public sealed class ClusterSpawnData
    {
        public List<RegionEntitySpawnData> CenterSpawns = new List<RegionEntitySpawnData>();

        [OdinSerialize]
        public List<RegionEntitySpawnData> AnnulusSpawns = new List<RegionEntitySpawnData>();

        public int MinAnnulusSpawnCount = 1;

        public int MaxAnnulusSpawnCount = 3;

        public float InnerRadius = 1f;

        public float OuterRadius = 5f;

        public int GroupWeight = 1;

        private WeightedArray<RegionEntitySpawnData> WeightedCenterSpawns;

        private WeightedArray<RegionEntitySpawnData> WeightedAnnulusSpawns;

        public void Prepare()
        {
            // Both arrays weight entries by SpawnWeight and pass 0 as the third argument; the two
            // pick methods below need them built here first.
            WeightedCenterSpawns = new WeightedArray<RegionEntitySpawnData>(CenterSpawns, s => s.SpawnWeight, 0);
            WeightedAnnulusSpawns = new WeightedArray<RegionEntitySpawnData>(AnnulusSpawns, s => s.SpawnWeight, 0);
        }

        public RegionEntitySpawnData GetRandomCenterSpawn(System.Random rng)
        {
            return WeightedCenterSpawns.GetRandomItem(rng);
        }

        public RegionEntitySpawnData GetRandomAnnulusSpawn(System.Random rng)
        {
            return WeightedAnnulusSpawns.GetRandomItem(rng);
        }
    }

    [Serializable]
    public sealed class RegionEntitySpawnData
    {
        [OdinSerialize]
        public string EntityId;

        [OdinSerialize]
        public int SpawnWeight;

        [OdinSerialize]
        public Vector3 ScaleMin = Vector3.one;

        [OdinSerialize]
        public Vector3 ScaleMax = Vector3.one;

        [OdinSerialize]
        public Vector2 YawMinMax;

        [OdinSerialize]
        public Vector2 PitchMinMax;

        [OdinSerialize]
        public AnimationCurve RandomScaleCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

        [OdinSerialize]
        public AnimationCurve RandomYawCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

        [OdinSerialize]
        public AnimationCurve RandomPitchCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

        public Vector3 GetRandomScale(float random01)
        {
            // The curve reshapes the uniform input before interpolation, and Clamp01 keeps t
            // inside the bounds even if the curve overshoots. With ScaleMin (1,1,1), ScaleMax
            // (3,3,3), the default linear curve and an input of 0.25, t is 0.25 and the scale is
            // (1.5,1.5,1.5).
            var t = Clamp01(RandomScaleCurve.Evaluate(random01));
            return Vector3.Lerp(ScaleMin, ScaleMax, t);
        }

        public float GetRandomYaw(float random01)
        {
            // The same scheme on one axis: with YawMinMax (0, 360) and a curve that returns 1.2, t
            // clamps to 1 and the yaw is 360.
            var t = Clamp01(RandomYawCurve.Evaluate(random01));
            return Lerp(YawMinMax.x, YawMinMax.y, t);
        }

        public float GetRandomPitch(float random01)
        {
            // Pitch follows the same curve, clamp and lerp path, using its own curve and bounds.
            var t = Clamp01(RandomPitchCurve.Evaluate(random01));
            return Lerp(PitchMinMax.x, PitchMinMax.y, t);
        }

        private static List<string> AllEntityIds => EditorAddressableList.EntityIds;

        /// <summary>
        /// True when the id list read through AllEntityIds is empty.
        /// </summary>
        private static bool EntityIdsNotLoaded => AllEntityIds.Count == 0;
    }
}
