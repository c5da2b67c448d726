/*
 * Loads the loose item instances in one or more world segments of a scene at a given in-memory
 * distance. One SQLite command with four named parameters is reused: scene and distance are bound
 * once, then each X/Z pair from the list is written into the segment parameters and the query is
 * run again. Rows from every segment are appended to one list in the order the indices were given,
 * and GetResults returns that list.
 */
using Mono.Data.Sqlite;
using System.Collections.Generic;
using System.Data.Common;
using IXNOREN.Database.Models;
using IXNOREN.World;

namespace IXNOREN.Database
{
	public sealed class GetItemsInSegmentCommand : DatabaseCommandBase
	{
		/// <summary>
		/// The entity_guid IS NULL test leaves out items tied to an entity; those are the rows
		/// GetItemsForEntityCommand reads by entity_guid.
		/// </summary>
		private const string CommandSql = 
			@"
            SELECT
                i.item_id,
                ii.guid,
                ii.stacks_count,
                ii.position_x,
                ii.position_y,
                ii.position_z,
                ii.rotation_x,
                ii.rotation_y,
                ii.rotation_z,
                ii.rotation_w,
                ii.should_sparkle
            FROM item_instance ii
            INNER JOIN scene s ON s.scene_tid = ii.scene_tid
            INNER JOIN item i ON ii.item_tid = i.item_tid
            WHERE
                s.scene_id = @scene_id AND
                ii.world_segment_distance_tid = @in_memory_distance AND
                ii.segment_index_x = @segment_index_x AND
                ii.segment_index_z = @segment_index_z AND
                ii.entity_guid IS NULL;";

		private int InMemoryDistance;
		private List<(int, int)> SegmentIndices;
		private string SceneId;
		public override DatabaseCommandType CommandType => DatabaseCommandType.Custom;
		public override bool StoreResults => true;
		public override bool RunsOwnCommand => true;

		private List<ItemInstance> ItemRecordResults = new List<ItemInstance>();

		public GetItemsInSegmentCommand(
			WorldSegmentDistance distance,
			List<(int, int)> segmentIndices,
			string sceneId)
		{
			SegmentIndices = segmentIndices;
			SceneId = sceneId;
			InMemoryDistance = (int)distance;
		}

		public override void RunCommand(DatabaseContext context)
		{
			using (SqliteCommand command = context.DbConnection.CreateCommand())
			{
				command.CommandText = CommandSql;
				SqliteParameter sceneIdParameter = command.CreateAndAddParameter("@scene_id");
				SqliteParameter distanceParameter = command.CreateAndAddParameter("@in_memory_distance");
				SqliteParameter segmentXParameter = command.CreateAndAddParameter("@segment_index_x");
				SqliteParameter segmentZParameter = command.CreateAndAddParameter("@segment_index_z");
				sceneIdParameter.Value = SceneId;
				distanceParameter.Value = InMemoryDistance;

				foreach (var index in SegmentIndices)
				{
					// Set the segment parameters.
					segmentXParameter.Value = index.Item1;
					segmentZParameter.Value = index.Item2;

					IEnumerable<ItemInstance> results = context.ExecuteReader(command).DeserializePartialRows<ItemInstance>();
					// A null row set stops the loop at that segment. Results from earlier segments
					// stay in the list and later segments are not queried, so for indices A, B, C
					// failing at B, only A's items remain.
					if (results == null)
					{
						HasFailed = true;
						break;
					}

					ItemRecordResults.AddRange(results);
				}
			}

			HasRun = true;
		}

		public List<ItemInstance> GetResults() => ItemRecordResults;
	}
}
