/*
 * Builds one SQL UPDATE for the entity_instance row with the given GUID, using whichever of
 * position, rotation, scale and state the caller supplies. The scene and segment indices are
 * worked out in the constructor, so CreateQuery only formats stored values. Each optional column
 * is passed, along with its nullable value, to the inherited OptionalUpdateSet.
 */
using System;

using UnityEngine;

using IXNOREN.Utils;


namespace IXNOREN.Database
{
    public sealed class UpdateEntityInstanceCommand : UpdateDatabaseCommand
    {
        private Guid EntityGuid { get; }
        private int UpdatedSceneTid { get; }
        private int? UpdatedSegmentIndexX { get; }
        private int? UpdatedSegmentIndexZ { get; }
        private Vector3? UpdatedPosition { get; }
        private Quaternion? UpdatedRotation { get; }
        private Vector3? UpdatedScale { get; }
        private string UpdatedState { get; }

        public UpdateEntityInstanceCommand(Guid entityGuid, Scene scene, Vector3? updatedPosition = null,
            Quaternion? updatedRotation = null, Vector3? updatedScale = null, string updatedState = null)
        {
            EntityGuid = entityGuid;
            // Looked up once here, from the scene's id.
            UpdatedSceneTid = SceneLookup.GetTid(scene.Id);
            UpdatedPosition = updatedPosition;
            UpdatedRotation = updatedRotation;
            UpdatedScale = updatedScale;
            UpdatedState = updatedState;

            // Segment indices are computed only when a position is given, so they are null
            // whenever the position is.
            if (UpdatedPosition.HasValue)
            {
                var segmentDimensions = scene.World.SegmentDimensions;
                UpdatedSegmentIndexX = MathUtils.GetCell(UpdatedPosition.Value.x, segmentDimensions, scene.World.TerrainsPerDimensions);
                UpdatedSegmentIndexZ = MathUtils.GetCell(UpdatedPosition.Value.z, segmentDimensions, scene.World.TerrainsPerDimensions);
            }
        }


        public override string CreateQuery()
        {
            // scene_tid and has_spawned are always set, so the SET list is never empty, whatever
            // else is supplied.
            string query = $"UPDATE entity_instance SET scene_tid = {UpdatedSceneTid}, has_spawned = 1";

            OptionalUpdateSet(ref query, "segment_index_x", UpdatedSegmentIndexX);
            OptionalUpdateSet(ref query, "segment_index_z", UpdatedSegmentIndexZ);

            OptionalUpdateSet(ref query, "position_x", UpdatedPosition, UpdatedPosition?.x);
            OptionalUpdateSet(ref query, "position_y", UpdatedPosition, UpdatedPosition?.y);
            OptionalUpdateSet(ref query, "position_z", UpdatedPosition, UpdatedPosition?.z);
            OptionalUpdateSet(ref query, "rotation_x", UpdatedRotation, UpdatedRotation?.x);
            OptionalUpdateSet(ref query, "rotation_y", UpdatedRotation, UpdatedRotation?.y);
            OptionalUpdateSet(ref query, "rotation_z", UpdatedRotation, UpdatedRotation?.z);
            OptionalUpdateSet(ref query, "rotation_w", UpdatedRotation, UpdatedRotation?.w);
            OptionalUpdateSet(ref query, "scale_x", UpdatedScale, UpdatedScale?.x);
            OptionalUpdateSet(ref query, "scale_y", UpdatedScale, UpdatedScale?.y);
            OptionalUpdateSet(ref query, "scale_z", UpdatedScale, UpdatedScale?.z);
            OptionalUpdateSet(ref query, "state", UpdatedState);

            // Guid.ToString gives only hex digits and hyphens, and those are all that goes inside
            // the quotes.
            query += $" WHERE guid = '{EntityGuid}';";

            return query;
        }
    }
}
