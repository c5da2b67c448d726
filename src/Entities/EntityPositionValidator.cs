using System.Collections.Generic;
using UnityEngine;
using IXNOREN.Utils;
using IXNOREN.World;

namespace IXNOREN.Entities
{
    /// <summary>
    /// Validates the position of a gameObject relative to its spawn point and desired state, also preserving the last valid point,
    /// restricting position to particular regions, tethering distance to spawn point, and optimizing position updates.
    /// </summary>
    public sealed class EntityPositionValidator : EntityBehaviour
    {
        #region Position Validation Properties

        /// <summary>
        /// Position validation is throttled.
        /// </summary>
        public override bool ShouldThrottle => true;
        public float ValidateWait = 1f; // seconds
        /// <summary>
        /// Distance in world units under which a move counts as staying at the last valid spot.
        /// </summary>
        public float ProximityThreshold = 0.5f;

        private float ProximityThresholdSquared;

        #endregion
        #region Spawn & Tether Properties

        /// <summary>
        /// The position this gameObject started at.
        /// </summary>
        public Vector3 SpawnPoint { get; private set; }

        /// <summary>
        /// How far the position of this gameObject is allowed to be from the spawn location, when TetherToSpawn is true.
        /// </summary>
        public float MaxDistanceFromSpawn = 50f;

        /// <summary>
        /// Squared values are computed once in Start; changing the public fields later has no
        /// effect.
        /// </summary>
        private float MaxDistanceSquared;

        /// <summary>
        /// Indicates this gameObject should stay within a range of its spawn point.
        /// </summary>
        public bool TetherToSpawn;

        #endregion
        #region Last Valid Position Properties

        /// <summary>
        /// The last place the gameObject was detected as valid, e.g., terrain, and within distance.
        /// </summary>
        public Vector3 LastValidPosition { get; private set; }

        #endregion
        #region Valid Region Properties

        /// <summary>
        /// Indicates this gameObject should stay within the regions defined below.
        /// </summary>
        public bool RestrictToRegions;

        /// <summary>
        /// If RestrictToRegions is true, then each region found here will be considered a valid place for this gameObject to stroll.
        /// </summary>
        [Sirenix.Serialization.OdinSerialize]
        private List<string> ValidRegionIds = new List<string>();

        /// <summary>
        /// Lowercase copy of ValidRegionIds, built in Start, so lookups ignore case.
        /// </summary>
        private HashSet<string> ValidRegionIdsHash = new HashSet<string>();

        /// <summary>
        /// A cache of all regions as defined by Regions.asset.
        /// </summary>
        private static List<string> AllRegionIds => IXNOREN.Utils.EditorAddressableList.RegionIds;
        
        /// <summary>
        /// Indicates that the region ids haven't yet been loaded.
        /// </summary>
        private static bool RegionIdsNotLoaded => AllRegionIds.Count == 0;

        #endregion
        #region Last Validate Properties

        /// <summary>
        /// True if the position is valid.
        /// </summary>
        public bool IsCurrentPositionValid { get; private set; }

        /// <summary>
        /// The world segment state the entity is currently synced with.
        /// </summary>
        public WorldSegmentState CurrentSegmentState { get; private set; }

        #endregion

        /// <summary>
        /// True if the region is set in the ValidRegionId properties.
        /// </summary>
        public bool CanBeInRegion(string regionId)
        {
            // Null or empty ids are never allowed.
            if (string.IsNullOrEmpty(regionId))
            {
                return false;
            }
            return ValidRegionIdsHash.Contains(regionId.ToLower());
        }

        #region Initialization

        protected override void Start()
        {
            base.Start();

            // The spawn point is wherever the object is on Start, not where it was first placed.
            SpawnPoint = transform.position;

            // Compute and cache the squared threshold to avoid repeated calculations
            ProximityThresholdSquared = ProximityThreshold * ProximityThreshold;

            // Adjust the squared distance to limit computation
            MaxDistanceSquared = MaxDistanceFromSpawn * MaxDistanceFromSpawn;

            LastValidPosition = SpawnPoint; // starting point is valid by default
            IsCurrentPositionValid = true;

            CurrentSegmentState = WorldSegmentState.InMemory;

            // Build a hash table for quick lookup of region ids (easier property drawer configuration)
            if (ValidRegionIds != null)
            {
                foreach (string region in ValidRegionIds)
                {
                    // Lowercased so that matches ignore case; a null entry in the list throws
                    // here.
                    ValidRegionIdsHash.Add(region.ToLower());
                }
            }
        }

        #endregion
        #region Throttled Behavior

        /// <summary>
        /// Segment sync runs before validation, on throttled frames only.
        /// </summary>
        private void Update()
        {
            if (IsThrottled())
            {
                return;
            }

            // Synchronize the entity state with the world segment state
            SyncWithSegmentState();

            ValidatePosition();
        }

        /// <summary>
        /// Sync also runs on enable and disable so that the segment state follows visibility
        /// changes.
        /// </summary>
        private void OnEnable()
        {
            SyncWithSegmentState();
        }

        private void OnDisable()
        {
            SyncWithSegmentState();
        }

        /// <summary>
        /// Should be called after the entity & behaviors have updated so we take the END position result of this frame and act on it.
        /// </summary>
        private void SyncWithSegmentState()
        {
            // Bi-directional communication of position validation to/from environments/scene optimizations
            CurrentSegmentState = Systems.Entities.SyncEntityWithSegmentState(Entity);
        }

        /// <summary>
        /// Validates the position of the GameObject and updates LastValidPosition if the position is valid.
        /// </summary>
        private void ValidatePosition()
        {
            // Small moves keep the old valid position, so it only updates after a move of at least
            // the threshold.
            if (IsNearLastValidPosition())
            {
                IsCurrentPositionValid = true;
                return; // same spot
            }

            // Tether is checked before regions; the first failing check decides, and
            // LastValidPosition is left as it was.
            if (TetherToSpawn && !IsNearSpawnPoint())
            {
                IsCurrentPositionValid = false;
                return; // wandered off too far from spawn point
            }

            if (RestrictToRegions && !IsRegionValid())
            {
                IsCurrentPositionValid = false;
                return; // walked out of region bounds
            }

            IsCurrentPositionValid = true;
            LastValidPosition = transform.position; // valid position
        }

        #endregion
        #region Position Checks

        private bool IsNearLastValidPosition()
        {
            return MathUtils.DistanceSq(
                LastValidPosition.x, LastValidPosition.y, LastValidPosition.z,
                transform.position.x, transform.position.y, transform.position.z) < ProximityThresholdSquared;
        }

        private bool IsNearSpawnPoint()
        {
            // A point exactly at the maximum distance still counts as inside.
            return MathUtils.DistanceSq(
                SpawnPoint.x, SpawnPoint.y, SpawnPoint.z,
                transform.position.x, transform.position.y, transform.position.z) <= MaxDistanceSquared;
        }

        private bool IsRegionValid()
        {
            // The region is looked up by x and z only; a null region or id would throw.
            var currentRegion = Systems.World.RegionMap.GetRegionAt(transform.position.x, transform.position.z);
            return ValidRegionIdsHash.Contains(currentRegion.Id.ToLower());
        }

        #endregion
        #region Debug Draw
        private void OnDrawGizmosSelected()
        {
            // Draw spawn point
            Gizmos.color = UnityEngine.Color.green;
            Gizmos.DrawWireSphere(SpawnPoint, MaxDistanceFromSpawn);
            Gizmos.color = UnityEngine.Color.green;
            Gizmos.DrawSphere(SpawnPoint, 0.25f);

            // Draw valid position and last valid position
            if (IsCurrentPositionValid)
            {
                Gizmos.color = UnityEngine.Color.blue;
                Gizmos.DrawSphere(transform.position, 0.25f); // current position
            }
            else
            {
                Gizmos.color = UnityEngine.Color.blue;
                Gizmos.DrawSphere(LastValidPosition, 0.25f); // last valid position
                Gizmos.color = UnityEngine.Color.red;
                Gizmos.DrawSphere(transform.position, 0.25f); // current out-of-bounds position
            }
        }
        #endregion
    }
}
