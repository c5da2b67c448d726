/*
 * Builds the INSERT for one item instance: item and scene keys, an optional owning entity,
 * inventory and equipment slots, stack count, segment, transform and sparkle flag. The constructor
 * resolves ids to keys through the lookups and computes the segment indices with
 * MathUtils.GetCell. CreateQuery then formats the stored values into SQL text.
 */
using System;
using UnityEngine;
using IXNOREN.Items;
using IXNOREN.Utils;

namespace IXNOREN.Database
{
	public sealed class InsertItemInstanceCommand : DatabaseCommandBase
	{
		public override DatabaseCommandType CommandType => DatabaseCommandType.Insert;
		public override bool StoreResults => false;
		public override bool RunsOwnCommand => false;
		public Guid Guid { get; }
		public int ItemTid { get; }
		public Guid? EntityGuid { get; }
		public int InventorySlot { get; }
		public int EquipmentSlotTid { get; }
		public int StacksCount { get; }
		public int SceneTid { get; }
		public int SegmentIndexX { get; }
		public int SegmentIndexZ { get; }
		public Vector3 Position { get; }
		public Quaternion Rotation { get; }
		public bool ShouldSparkle { get; }

		public InsertItemInstanceCommand(
			string itemId,
			Scene scene,
			Guid guid,
			Guid? entityGuid,
			int inventorySlot,
			PaperDollSlotType equipmentSlot,
			int stacksCount,
			Vector3 position,
			Quaternion rotation,
			bool shouldSparkle)
		{
			int segmentDimensions = scene.World.SegmentDimensions;
			ItemTid = ItemLookup.GetTid(itemId);
			SceneTid = SceneLookup.GetTid(scene.Id);
			Guid = guid;
			EntityGuid = entityGuid;
			InventorySlot = inventorySlot;
			// The equipment slot is stored as the enum's integer value.
			EquipmentSlotTid = (int)equipmentSlot;
			StacksCount = stacksCount;
			SegmentIndexX = MathUtils.GetCell(position.x, segmentDimensions, scene.World.TerrainsPerDimensions);
			SegmentIndexZ = MathUtils.GetCell(position.z, segmentDimensions, scene.World.TerrainsPerDimensions);
			Position = position;
			Rotation = rotation;
			ShouldSparkle = shouldSparkle;
		}

		/// <summary>
		/// When EntityGuid is null, both the column name and its value are left out, so SQLite
		/// gives the column its default. When set, each fragment carries its own trailing comma so
		/// the lists stay well formed; a guid adds entity_guid after scene_tid and the quoted guid
		/// after the scene key.
		/// </summary>
		public override string CreateQuery()
		{
			string entityGuidColumn = string.Empty;
			string entityGuidValue = string.Empty;
			if (EntityGuid.HasValue)
			{
				entityGuidColumn = "entity_guid,";
				entityGuidValue = $"'{EntityGuid.Value}',";
			}

			// ShouldSparkle is written as the text of a C# bool, and floats use invariant
			// formatting so their decimal separator is a dot in any culture.
			return
				FormattableString.Invariant($@"
                INSERT OR IGNORE INTO item_instance
                    (
                        guid,
                        item_tid,
                        scene_tid,
                        {entityGuidColumn}
                        inventory_slot_index,
                        equipment_slot_tid,
                        stacks_count,
                        segment_index_x,
                        segment_index_z,
                        position_x,
                        position_y,
                        position_z,
                        rotation_x,
                        rotation_y,
                        rotation_z,
                        rotation_w,
                        should_sparkle
                    ) 
                VALUES 
                    (
                        '{Guid}',
                        {ItemTid},
                        {SceneTid},
                        {entityGuidValue}
                        {InventorySlot},
                        {EquipmentSlotTid},
                        {StacksCount},
                        {SegmentIndexX},
                        {SegmentIndexZ},
                        {Position.x},
                        {Position.y},
                        {Position.z},
                        {Rotation.x},
                        {Rotation.y},
                        {Rotation.z},
                        {Rotation.w},
                        {ShouldSparkle}
                    );");
		}
	}
}
