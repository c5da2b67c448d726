/*
 * Builds the INSERT for one entity instance, storing its entity and scene keys, in-memory range,
 * segment and full transform. The constructor resolves ids to keys and computes the segment
 * indices up front, and CreateQuery only formats those stored values into SQL text. Under INSERT
 * OR IGNORE, a row that breaks a uniqueness constraint is skipped instead of raising an error.
 */
using System;
using UnityEngine;
using IXNOREN.World;

namespace IXNOREN.Database
{
	public sealed class InsertEntityInstanceCommand : DatabaseCommandBase
	{
		public override DatabaseCommandType CommandType => DatabaseCommandType.Insert;
		public override bool StoreResults => false;
		public override bool RunsOwnCommand => false;
		public Guid Guid { get; }
		public int EntityTid { get; }
		public int SceneTid { get; }
		public int InMemoryRange { get; }
		public int SegmentIndexX { get; }
		public int SegmentIndexZ { get; }
		public Vector3 Position { get; }
		public Quaternion Rotation { get; }
		public Vector3 Scale { get; }
		public bool IsPersistent { get; }

		public InsertEntityInstanceCommand(
			string entityId,
			Scene scene,
			Guid guid,
			WorldSegmentDistance inMemoryRange,
			Vector3 position,
			Quaternion rotation,
			Vector3 scale,
			bool isPersistent)
		{
			int segmentDimensions = scene.World.SegmentDimensions;
			EntityTid = EntityLookup.GetTid(entityId);
			SceneTid = SceneLookup.GetTid(scene.Id);
			Guid = guid;
			// Stored as the enum's integer value, the form world_segment_distance_tid holds.
			InMemoryRange = (int)inMemoryRange;
			// The segment index is the position divided by the segment size, clamped and then
			// truncated. With a size of 64 and x = 200.5, the quotient 3.13 becomes 3; negative
			// positions land in segment 0.
			SegmentIndexX = (int)Math.Clamp(position.x / segmentDimensions, 0, scene.World.TerrainsPerDimensions);
			SegmentIndexZ = (int)Math.Clamp(position.z / segmentDimensions, 0, scene.World.TerrainsPerDimensions);
			Position = position;
			Rotation = rotation;
			Scale = scale;
			IsPersistent = isPersistent;
		}

		/// <summary>
		/// The has_spawned column is written as 1, so each row this command creates starts out
		/// marked as spawned.
		/// </summary>
		public override string CreateQuery()
		{
			// Values are written into the SQL text as they are. IsPersistent is written as the
			// text of a C# bool, and floats use invariant culture formatting.
			return FormattableString.Invariant(
				$@"
                INSERT OR IGNORE INTO entity_instance 
                   (
                        guid, 
                        entity_tid, 
                        scene_tid, 
                        world_segment_distance_tid, 
                        segment_index_x, 
                        segment_index_z, 
                        position_x, 
                        position_y, 
                        position_z, 
                        rotation_x, 
                        rotation_y, 
                        rotation_z, 
                        rotation_w, 
                        scale_x, 
                        scale_y, 
                        scale_z, 
                        is_persistent,
                        has_spawned
                    ) 
                VALUES 
                    (
                       '{Guid}', 
                        {EntityTid}, 
                        {SceneTid}, 
                        {InMemoryRange},
                        {SegmentIndexX}, 
                        {SegmentIndexZ}, 
                        {Position.x}, 
                        {Position.y}, 
                        {Position.z}, 
                        {Rotation.x}, 
                        {Rotation.y}, 
                        {Rotation.z}, 
                        {Rotation.w},
                        {Scale.x}, 
                        {Scale.y}, 
                        {Scale.z}, 
                        {IsPersistent},
                        1
                   );");
		}
	}
}
