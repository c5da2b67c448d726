/*
 * Decides when one entity's state must be written to the database: when its synced components are
 * dirty, or when its position, scale or rotation has drifted by more than 0.1 from the last
 * snapshot. Each time the flag is raised, it moves the entity's entry in the scene's spatial grid
 * to its new cell and refreshes the snapshot. RequiresDatabaseSync stays true until something
 * outside this class clears it, and OnUpdate does nothing while it is set.
 */
using System;
using UnityEngine;
using IXNOREN.Database;
using IXNOREN.Utils;

namespace IXNOREN.Entities
{
    public sealed class EntitySyncMonitor
    {
        /// <summary>
        /// Tolerance used for the vector and quaternion comparisons.
        /// </summary>
        private const float SyncFloatEpsilon = 0.1f;

        public Entity Entity { get; private set; }
        private SyncedCollection Collection = new SyncedCollection();
        public bool RequiresDatabaseSync { get; set; }
        public bool IsMoving { get; private set; }

        private Vector3 LastPosition;
        private Quaternion LastRotation;
        private Vector3 LastScale;
        /// <summary>
        /// -1 means the grid cell has not been computed yet.
        /// </summary>
        public int GridX { get; private set; } = -1;
        public int GridZ { get; private set; } = -1;

        public EntitySyncMonitor(Entity entity)
        {
            Entity = entity;
            PopulateSyncedCollection();
        }

        /// <summary>
        /// Seeds the snapshot from the given transform; SyncLocalWithEntity then derives the first
        /// grid cell from it.
        /// </summary>
        public void SetFirstTransform(Transform transform)
        {
            LastPosition = transform.position;
            LastRotation = transform.rotation;
            LastScale = transform.localScale;
            SyncLocalWithEntity();
        }

        private void PopulateSyncedCollection()
        {
            // The true argument also collects components on inactive children.
            ISyncedComponent[] syncedComponents = Entity.gameObject.GetComponentsInChildren<ISyncedComponent>(true);
            if (syncedComponents == null || syncedComponents.Length == 0)
                return;

            foreach (ISyncedComponent child in syncedComponents)
                Track(child, child.GetType());
        }

        public void OnUpdate()
        {
            if (Entity.Systems == null || RequiresDatabaseSync)
                return;

            RequiresDatabaseSync = Collection.IsDirty;

            // Static entities are flagged only through their synced data, never through transform
            // changes.
            if (Entity.IsStatic && !RequiresDatabaseSync)
                return;

            // IsMoving reflects position alone; a scale or rotation change raises the sync flag
            // without marking the entity as moving.
            IsMoving = !MathUtils.VectorEquals(LastPosition, Entity.gameObject.transform.position, SyncFloatEpsilon);
            RequiresDatabaseSync = RequiresDatabaseSync || IsMoving
                                                        || !MathUtils.VectorEquals(LastScale, Entity.gameObject.transform.localScale, SyncFloatEpsilon)
                                                        || !MathUtils.QuaternionEquals(LastRotation, Entity.gameObject.transform.rotation, SyncFloatEpsilon);

            if (RequiresDatabaseSync) SyncLocalWithEntity();
        }

        /// <summary>
        /// On the first call, the cell comes from LastPosition. After that, Update moves the entry
        /// from the stored cell to the cell of the current position and returns the new indices.
        /// The snapshot is refreshed last, so the next comparison measures from here.
        /// </summary>
        private void SyncLocalWithEntity()
        {
            if (GridX == -1 || GridZ == -1)
            {
                (GridX, GridZ) = Entity.Scene.EntityTracker.SpatialGrid.GetCellIndex(LastPosition.x, LastPosition.z);
            }

            (_, GridX, GridZ) = Entity.Scene.EntityTracker.SpatialGrid.Update(Entity.InstanceGuid, GridX, GridZ,
                Entity.gameObject.transform.position.x, Entity.gameObject.transform.position.z);

            LastPosition = Entity.gameObject.transform.position;
            LastRotation = Entity.gameObject.transform.rotation;
            LastScale = Entity.gameObject.transform.localScale;
        }

        #region Sync Tracking

        public void Track(object obj, Type type)
        {
            Collection.Track(obj, type);
        }

        public void Untrack(params SyncedVarBase[] vars)
        {
            Collection.Untrack(vars);
        }

        public string GetSyncedDataJson()
        {
            return Collection.ToString();
        }

        public void OnEntityLoad(string dataJson)
        {
            // A null or empty payload leaves the synced values as they were built.
            if (string.IsNullOrEmpty(dataJson))
                return;

            Collection.LoadFromJson(dataJson);
        }

        #endregion Sync Tracking
    }
}
