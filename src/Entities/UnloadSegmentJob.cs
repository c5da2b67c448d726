/*
 * Unloads every entity and item that the scene's spatial grids list in one or more segment cells.
 * Run gathers guids from both grids for the requested cells, and Unload passes each guid, the
 * scene and the distance to the global entity and item managers.
 */
using System;
using System.Collections.Generic;
using IXNOREN.Items;
using IXNOREN.World;
 
namespace IXNOREN.Entities
{
    public sealed class UnloadSegmentJob : IXNORENBehaviour
    {
        public static void Run(Scene scene, WorldSegmentDistance distance, int segmentIndexX, int segmentIndexZ)
        {
            List<Guid> entityGuids = GetEntityGuids(scene, segmentIndexX, segmentIndexZ);
            List<Guid> itemGuids = GetItemGuids(scene, segmentIndexX, segmentIndexZ);
            Unload(scene, entityGuids, itemGuids, distance);
        }

        /// <summary>
        /// Guids from all cells are appended in order and are not deduplicated before the single
        /// Unload call.
        /// </summary>
        public static void Run(Scene scene, WorldSegmentDistance distance, List<(int, int)> segments)
        {
            List<Guid> entityGuids = new List<Guid>();
            List<Guid> itemGuids = new List<Guid>();

            foreach ((int x, int z) in segments)
            {
                entityGuids.AddRange(GetEntityGuids(scene, x, z));
                itemGuids.AddRange(GetItemGuids(scene, x, z));
            }

            Unload(scene, entityGuids, itemGuids, distance);
        }

        private static List<Guid> GetEntityGuids(Scene scene, int x, int z)
        {
            // A missing tracker or grid contributes an empty list, so the cell is skipped rather
            // than causing a failure.
            if (scene.EntityTracker?.SpatialGrid == null)
            {
                return new List<Guid>();
            }

            return scene.EntityTracker.SpatialGrid.GetAllInCell(x, z);
        }

        private static List<Guid> GetItemGuids(Scene scene, int x, int z)
        {
            if (scene.ItemTracker?.SpatialGrid == null)
            {
                return new List<Guid>();
            }

            return scene.ItemTracker.SpatialGrid.GetAllInCell(x, z);
        }

        /// <summary>
        /// Every entity is unloaded before any item. An empty list leaves its loop untouched.
        /// </summary>
        private static void Unload(Scene scene, List<Guid> entityGuids, List<Guid> itemGuids, WorldSegmentDistance distance)
        {
            EntityManager entities = GameManager.Instance.Entities;
            ItemManager items = GameManager.Instance.Items;

            for (int i = 0; i < entityGuids.Count; i++)
            {
                entities.UnloadEntity(entityGuids[i], scene, distance);
            }

            for (int i = 0; i < itemGuids.Count; i++)
            {
                items.UnloadItem(itemGuids[i], scene, distance);
            }
        }
    }
}
