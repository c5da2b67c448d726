/*
 * Loads the entity_instance rows of one scene that lie in given world segments at a given
 * in-memory distance. One constructor takes a single segment coordinate pair and the other takes a
 * list of pairs; both store the pairs as a list. RunCommand binds the scene and distance once. It
 * then runs the same query once per pair, rebinding x and z each time and appending each batch to
 * one list that GetResults returns.
 */
using System.Collections.Generic;
using Mono.Data.Sqlite;
using IXNOREN.Database.Models;
using IXNOREN.World;

namespace IXNOREN.Database {
    public sealed class GetEntitiesInSegmentCommand : DatabaseCommandBase {
		private const string CommandSql = @"
            SELECT
                i.guid,
                e.entity_id,
                i.position_x,
                i.position_y,
                i.position_z,
                i.rotation_x,
                i.rotation_y,
                i.rotation_z,
                i.rotation_w,
                i.scale_x,
                i.scale_y,
                i.scale_z,
                i.is_persistent,
                i.has_spawned,
                i.data
            FROM entity_instance i
            INNER JOIN scene s ON s.scene_tid = i.scene_tid
            INNER JOIN entity e ON e.entity_tid = i.entity_tid
            WHERE 
                s.scene_id = @scene_id AND
                i.world_segment_distance_tid = @in_memory_distance AND
                i.segment_index_x = @segment_index_x AND 
                i.segment_index_z = @segment_index_z";

		public override DatabaseCommandType CommandType => DatabaseCommandType.Custom;
		public override bool StoreResults => true;
		public override bool RunsOwnCommand => true;
		/// <summary>
		/// Holds the WorldSegmentDistance as its int, matching what BulkInsertEntityInstanceCommand
		/// writes into world_segment_distance_tid.
		/// </summary>
		private int InMemoryDistance;
		private List<(int x, int z)> SegmentIndices;
		private string SceneId;
		private List<EntityInstance> EntityRecordResults = new List<EntityInstance>();

		public GetEntitiesInSegmentCommand(WorldSegmentDistance distance, int segmentIndexX, int segmentIndexZ, string sceneId) {
			// A single pair is wrapped in a one-element list so RunCommand has only one path.
			this.SegmentIndices = new List<(int x, int z)> { (segmentIndexX, segmentIndexZ) };
			this.SceneId = sceneId;
			this.InMemoryDistance = (int)distance;
		}
		public GetEntitiesInSegmentCommand(WorldSegmentDistance distance, List<(int x, int z)> segmentIndices, string sceneId) {
			// The caller's list is stored by reference and read later, when RunCommand runs.
			this.SegmentIndices = segmentIndices;
			this.SceneId = sceneId;
			this.InMemoryDistance = (int)distance;
		}

		public override void RunCommand(DatabaseContext context) {
			using (SqliteCommand command = context.DbConnection.CreateCommand()) {
				command.CommandText = CommandSql;
				var sceneIdParameter = command.CreateAndAddParameter("@scene_id");
				var distanceParameter = command.CreateAndAddParameter("@in_memory_distance");
				var xParameter = command.CreateAndAddParameter("@segment_index_x");
				var zParameter = command.CreateAndAddParameter("@segment_index_z");

				sceneIdParameter.Value = this.SceneId;
				distanceParameter.Value = (int)this.InMemoryDistance;

				// For example, pairs (0,0) and (0,1) run the query twice, and the results hold the
				// rows for (0,0) followed by the rows for (0,1).
				for (int i = 0; i < this.SegmentIndices.Count; i++) {
					xParameter.Value = this.SegmentIndices[i].x;
					zParameter.Value = this.SegmentIndices[i].z;

					var results = context.ExecuteReader(command).DeserializePartialRows<EntityInstance>();
					// A null read stops the loop and sets HasFailed. Rows from earlier pairs stay
					// in the list. HasFailed is not set to false anywhere here, so on success it
					// keeps its existing value.
					if (results == null) {
						this.HasFailed = true;
						break;
					}

					this.EntityRecordResults.AddRange(results);
				}
			}

			// HasRun is set even when the loop stopped on a failure.
			this.HasRun = true;
		}

		public List<EntityInstance> GetResults() => this.EntityRecordResults;
	}
}
