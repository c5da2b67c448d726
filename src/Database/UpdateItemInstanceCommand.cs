/*
 * Builds one SQL UPDATE for the item_instance row with the given GUID, using whichever owner,
 * slot, stack count, position, rotation and sparkle values the caller supplies. The constructor
 * works out the scene tid, and the segment indices when a position is given. CreateQuery always
 * writes scene_tid and passes the other values to the inherited OptionalUpdateSet.
 */
using System;

using UnityEngine;

using IXNOREN.Items;
using IXNOREN.Utils;


namespace IXNOREN.Database
{
    public sealed class UpdateItemInstanceCommand : UpdateDatabaseCommand
    {
        private Guid ItemInstanceGuid { get; }
        private int UpdatedSceneTid { get; }
        private Guid? UpdatedEntityGuid { get; }
        private int? UpdatedInventorySlot { get; }
        private PaperDollSlotType? UpdatedEquipmentSlot { get; }
        private int? UpdatedStacksCount { get; }
        private int? UpdatedSegmentIndexX { get; }
        private int? UpdatedSegmentIndexZ { get; }
        private Vector3? UpdatedPosition { get; }
        private Quaternion? UpdatedRotation { get; }
        private bool? UpdatedShouldSparkle { get; }

        public UpdateItemInstanceCommand(Guid itemInstanceGuid, Scene scene, Guid? updatedEntityGuid = null,
            int? updatedInventorySlot = null, PaperDollSlotType? updatedEquipmentSlot = null,
            int? updatedStacksCount = null, Vector3? updatedPosition = null, Quaternion? updatedRotation = null,
            bool? shouldSparkle = null)
        {
            ItemInstanceGuid = itemInstanceGuid;
            // Resolved here from the scene's id, so CreateQuery does not need the scene object.
            UpdatedSceneTid = SceneLookup.GetTid(scene.Id);
            UpdatedEntityGuid = updatedEntityGuid;
            UpdatedInventorySlot = updatedInventorySlot;
            UpdatedEquipmentSlot = updatedEquipmentSlot;
            UpdatedStacksCount = updatedStacksCount;
            UpdatedPosition = updatedPosition;
            UpdatedRotation = updatedRotation;
            UpdatedShouldSparkle = shouldSparkle;

            // Segment indices exist only when a position is given; otherwise they stay null.
            if (UpdatedPosition.HasValue)
            {
                var segmentDimensions = scene.World.SegmentDimensions;
                UpdatedSegmentIndexX = MathUtils.GetCell(UpdatedPosition.Value.x, segmentDimensions, scene.World.TerrainsPerDimensions);
                UpdatedSegmentIndexZ = MathUtils.GetCell(UpdatedPosition.Value.z, segmentDimensions, scene.World.TerrainsPerDimensions);
            }
        }

        public override string CreateQuery()
        {
            string query = $"UPDATE item_instance SET scene_tid = {UpdatedSceneTid}";

            // null leaves entity_guid untouched, Guid.Empty writes SQL NULL, and any other GUID is
            // written in quotes.
            if (UpdatedEntityGuid != null)
            {
                if (UpdatedEntityGuid == Guid.Empty)
                {
                    query += ", entity_guid = NULL";
                }
                else
                {
                    // Guid.ToString gives only hex digits and hyphens inside the quotes.
                    query += $", entity_guid = '{UpdatedEntityGuid.Value}'";
                }
            }

            OptionalUpdateSet(ref query, "inventory_slot_index", UpdatedInventorySlot);
            // Writes the enum's raw numeric value, with no offset.
            OptionalUpdateSet(ref query, "equipment_slot_tid", (int?)UpdatedEquipmentSlot);
            OptionalUpdateSet(ref query, "stacks_count", UpdatedStacksCount);

            OptionalUpdateSet(ref query, "segment_index_x", UpdatedSegmentIndexX);
            OptionalUpdateSet(ref query, "segment_index_z", UpdatedSegmentIndexZ);

            OptionalUpdateSet(ref query, "position_x", UpdatedPosition, UpdatedPosition?.x);
            OptionalUpdateSet(ref query, "position_y", UpdatedPosition, UpdatedPosition?.y);
            OptionalUpdateSet(ref query, "position_z", UpdatedPosition, UpdatedPosition?.z);
            OptionalUpdateSet(ref query, "rotation_x", UpdatedRotation, UpdatedRotation?.x);
            OptionalUpdateSet(ref query, "rotation_y", UpdatedRotation, UpdatedRotation?.y);
            OptionalUpdateSet(ref query, "rotation_z", UpdatedRotation, UpdatedRotation?.z);
            OptionalUpdateSet(ref query, "rotation_w", UpdatedRotation, UpdatedRotation?.w);
            OptionalUpdateSet(ref query, "should_sparkle", UpdatedShouldSparkle);

            query += $" WHERE guid = '{ItemInstanceGuid}';";

            return query;
        }
    }
}
