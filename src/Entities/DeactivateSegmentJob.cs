/*
 * Deactivates every entity and item that the scene's spatial grids place in one or more segment
 * cells. Run collects guids from the entity grid and the item grid for the requested cells, and
 * Deactivate then passes each guid, together with the scene and distance, to the global entity and
 * item managers.
 */
using System;
using System.Collections.Generic;
using IXNOREN.Items;
using IXNOREN.World;
 
namespace IXNOREN.Entities
{
    public sealed class DeactivateSegmentJob : IXNORENBehaviour
    {
        public static void Run(Scene scene, WorldSegmentDistance distance, int segmentIndexX, int segmentIndexZ)
        {
            List<Guid> entityGuids = GetEntityGuids(scene, segmentIndexX, segmentIndexZ);
            List<Guid> itemGuids = GetItemGuids(scene, segmentIndexX, segmentIndexZ);
            Deactivate(scene, distance, entityGuids, itemGuids);
        }

        /// <summary>
        /// The guid lists for all cells are concatenated as returned, with no duplicate filtering,
        /// and are handed to Deactivate in a single call.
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

            Deactivate(scene, distance, entityGuids, itemGuids);
        }

        private static List<Guid> GetEntityGuids(Scene scene, int x, int z)
        {
            // A missing tracker or grid yields an empty list, so that cell contributes nothing and
            // no manager call is made for it.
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
        /// All entities are deactivated before any item. Empty lists simply skip their loop.
        /// </summary>
        private static void Deactivate(Scene scene, WorldSegmentDistance distance, List<Guid> entityGuids, List<Guid> itemGuids)
        {
            EntityManager entities = GameManager.Instance.Entities;
            ItemManager items = GameManager.Instance.Items;

            for (int i = 0; i < entityGuids.Count; i++)
            {
                entities.DeactivateEntity(entityGuids[i], scene, distance);
            }

            for (int i = 0; i < itemGuids.Count; i++)
            {
                items.DeactivateItem(itemGuids[i], scene, distance);
            }
        }
    }
}
