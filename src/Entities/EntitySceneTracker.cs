/*
 * Per-scene registry of entities keyed by instance guid, paired with a spatial grid of their x/z
 * positions. The constructor subscribes to the global spawn, destroy and player events, filtered
 * by this scene's id, and to the world's segment-entered event. Entering a segment starts
 * activate, deactivate or unload jobs for the segment lists that changed. The owner calls OnUpdate
 * with the frame delta, and roughly once per second every entity flagged as dirty is batched into
 * a single database update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using IXNOREN.Database;
using IXNOREN.Utils;
using IXNOREN.World;

namespace IXNOREN.Entities
{
    public sealed class EntitySceneTracker
    {
        #region Properties

        public Scene Parent { get; }
        private Dictionary<Guid, Entity> EntityMap { get; } = new Dictionary<Guid, Entity>();
        /// <summary>
        /// Starts as a null-object grid; the real grid is built on the first Track call from the
        /// world size and segments per dimension.
        /// </summary>
        public IAtomicSpatialGrid SpatialGrid { get; private set; } = new NullAtomicSpatialGrid();
        public Guid PlayerGuid { get; private set; } = Guid.Empty;

        private float TimeSinceLastSync = 0.0f;
        private float TimeBetweenSyncs = 1.0f;

        #endregion Properties

        #region Construction

        public EntitySceneTracker(Scene parentScene)
        {
            Parent = parentScene;

            GameManager.Instance.Entities.Events.EntitySpawnedEvent += OnEntitySpawned;
            GameManager.Instance.Entities.Events.EntityDestroyedEvent += OnEntityDestroyed;
            GameManager.Instance.Entities.Events.PlayerSpawnedEvent += OnPlayerSpawned;
            Parent.World.Events.EnteredWorldSegmentEvent += OnEnteredWorldSegment;
        }

        /// <summary>
        /// Removes the same four handlers that the constructor added.
        /// </summary>
        ~EntitySceneTracker()
        {
            GameManager.Instance.Entities.Events.EntitySpawnedEvent -= OnEntitySpawned;
            GameManager.Instance.Entities.Events.EntityDestroyedEvent -= OnEntityDestroyed;
            GameManager.Instance.Entities.Events.PlayerSpawnedEvent -= OnPlayerSpawned;
            Parent.World.Events.EnteredWorldSegmentEvent -= OnEnteredWorldSegment;
        }

        #endregion Construction

        #region Methods / Tracking

        public void OnUpdate(float delta)
        {
            SyncModifiedEntitiesWithDatabase(delta);
        }

        /// <summary>
        /// Null is ignored. Tracking a guid that is already present replaces its map entry.
        /// </summary>
        public void Track(Entity entity)
        {
            if (entity == null)
                return;

            if (SpatialGrid.IsNull)
                SpatialGrid = new AtomicSpatialGrid(Parent.World.WorldDimensions, Parent.World.SegmentsPerDimension);

            EntityMap[entity.InstanceGuid] = entity;
            SpatialGrid.Track(entity.InstanceGuid, entity.gameObject.transform.position.x, entity.gameObject.transform.position.z);
        }

        public void Untrack(Entity entity)
        {
            EntityMap.Remove(entity.InstanceGuid);
            SpatialGrid.Untrack(entity.InstanceGuid, entity.gameObject.transform.position.x, entity.gameObject.transform.position.z);
        }

        private void OnEntitySpawned(Entity entity, string sceneId, bool wasLoaded)
        {
            if (entity == null)
                return;

            // Scene ids are compared case-insensitively.
            if (!string.Equals(sceneId, Parent.Id, StringComparison.OrdinalIgnoreCase))
                return;

            Track(entity);
        }

        private void OnEntityDestroyed(Entity entity, string sceneId)
        {
            if (entity == null)
                return;

            if (!string.Equals(sceneId, Parent.Id, StringComparison.OrdinalIgnoreCase))
                return;

            Untrack(entity);
        }

        /// <summary>
        /// Records the player guid and places the player in the grid. The map entry comes from
        /// OnEntitySpawned, which EntityManager raises before the player event.
        /// </summary>
        private void OnPlayerSpawned(Entity entity, string sceneId)
        {
            if (entity == null)
                return;

            if (!string.Equals(sceneId, Parent.Id, StringComparison.OrdinalIgnoreCase))
                return;

            PlayerGuid = entity.InstanceGuid;
            SpatialGrid.Track(entity.InstanceGuid, entity.gameObject.transform.position.x, entity.gameObject.transform.position.z);
        }

        /// <summary>
        /// Returns null for unknown guids, including Guid.Empty before any player has spawned.
        /// </summary>
        public Entity Get(Guid instanceGuid)
        {
            if (!EntityMap.ContainsKey(instanceGuid))
                return null;

            return EntityMap[instanceGuid];
        }

        public Entity GetPlayer()
        {
            return Get(PlayerGuid);
        }

        #endregion Methods / Tracking

        #region Methods / Segments

        /// <summary>
        /// Each non-empty list starts one job. The activation job is given only the distance and
        /// the segments, while the deactivate and unload jobs also receive this scene.
        /// </summary>
        private void OnEnteredWorldSegment(WorldSegmentSubTracker segments, int segmentIndexX, int segmentIndexZ)
        {
            if (segments.SegmentsActivated.Count > 0)
                ActivateSegmentJob.Run(segments.Distance, segments.SegmentsActivated);

            if (segments.SegmentsDeactivated.Count > 0)
                DeactivateSegmentJob.Run(Parent, segments.Distance, segments.SegmentsDeactivated);

            if (segments.SegmentsUnloaded.Count > 0)
                UnloadSegmentJob.Run(Parent, segments.Distance, segments.SegmentsUnloaded);
        }

        /// <summary>
        /// Accumulates frame time. For example, 60 frames of 0.0167 s add up to about 1.0 s and
        /// trigger a sync. The timer then resets to 0, which drops any overshoot.
        /// </summary>
        private void SyncModifiedEntitiesWithDatabase(float delta)
        {
            TimeSinceLastSync += delta;
            if (TimeSinceLastSync < TimeBetweenSyncs)
                return;

            TimeSinceLastSync = 0.0f;

            // Initialize memory.
            List<Entity> entitiesRequiringSync = new List<Entity>(EntityMap.Count);
            foreach (Entity entity in EntityMap.Values)
            {
                if (entity?.RequiresDatabaseSync == true)
                {
                    entitiesRequiringSync.Add(entity);
                    // Each staged entity is told it was queued, presumably so it can clear its
                    // flag until it changes again.
                    entity.OnEntityStagedForSync();
                }
            }

            if (entitiesRequiringSync.Count == 0)
                return;

            int SegmentCount = Parent.World.TerrainsPerDimensions;
            // Integer division gives the segment size that is passed to the command together with
            // the segment count.
            int SegmentSize = Parent.World.WorldDimensions / SegmentCount;

            GameManager.Instance.Database.CommandPool.EnqueueCommand(
                new UpdateEntitiesCommand(entitiesRequiringSync, SegmentCount, SegmentSize)
            );
        }

        #endregion Methods / Segments
    }
}
