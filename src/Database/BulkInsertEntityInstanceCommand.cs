/*
 * Writes a batch of spawn requests as entity_instance rows inside one SQLite transaction. The
 * constructor turns the scene id into its numeric key once. RunCommand builds a single
 * parameterized INSERT, rebinds its parameters for each request in list order, executes it, and
 * commits after the loop. INSERT OR IGNORE makes SQLite skip a row that breaks a table constraint
 * instead of failing the whole batch.
 */
using System.Collections.Generic;
using System.Data.Common;
using Mono.Data.Sqlite;
using IXNOREN.Entities;

namespace IXNOREN.Database {
	public sealed class BulkInsertEntityInstanceCommand : DatabaseCommandBase {
		/// <summary>
		/// Each named parameter feeds the column at the same position. Columns not listed, such as
		/// has_spawned and data, get whatever the table supplies for an omitted column.
		/// </summary>
		private const string CommandSql = @"
            INSERT OR IGNORE INTO entity_instance (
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
                is_persistent) 
            VALUES (
                @guid, 
                @entity_tid, 
                @scene_tid, 
                @world_segment_distance_tid,
                @segment_index_x, 
                @segment_index_z, 
                @position_x, 
                @position_y, 
                @position_z, 
                @rotation_x, 
                @rotation_y, 
                @rotation_z, 
                @rotation_w, 
                @scale_x, 
                @scale_y, 
                @scale_z,
                @is_persistent);";

		/// <summary>
		/// RunsOwnCommand is true, so the work happens in RunCommand and not through a CreateQuery
		/// string. StoreResults is false because an insert reads nothing back.
		/// </summary>
		public override DatabaseCommandType CommandType => DatabaseCommandType.Custom;
		public override bool StoreResults => false;
		public override bool RunsOwnCommand => true;
		public List<SpawnEntityRequest> SpawnRequests { get; private set; }
		public int SceneTid { get; private set; }

		public BulkInsertEntityInstanceCommand(List<SpawnEntityRequest> spawnRequests, string sceneId) {
			this.SpawnRequests = spawnRequests;
			// The scene key is looked up once here and written into every row of the batch.
			this.SceneTid = SceneLookup.GetTid(sceneId);
		}

		public override void RunCommand(DatabaseContext context) {
			// The transaction groups all inserts so they commit together. If an exception escapes
			// before Commit, disposing the uncommitted transaction rolls the batch back.
			using (SqliteTransaction transaction = context.DbConnection.BeginTransaction()) {
				using (SqliteCommand command = context.DbConnection.CreateCommand()) {
					command.CommandText = CommandSql;

					// The parameters are created once and only their Value changes per row, so one
					// command object serves the whole loop.
					var guid = command.CreateAndAddParameter("@guid");
					var entityTid = command.CreateAndAddParameter("@entity_tid");
					var sceneTid = command.CreateAndAddParameter("@scene_tid");
					var worldSegmentDistanceTid = command.CreateAndAddParameter("@world_segment_distance_tid");
					var segmentIndexX = command.CreateAndAddParameter("@segment_index_x");
					var segmentIndexZ = command.CreateAndAddParameter("@segment_index_z");
					var positionX = command.CreateAndAddParameter("@position_x");
					var positionY = command.CreateAndAddParameter("@position_y");
					var positionZ = command.CreateAndAddParameter("@position_z");
					var rotationX = command.CreateAndAddParameter("@rotation_x");
					var rotationY = command.CreateAndAddParameter("@rotation_y");
					var rotationZ = command.CreateAndAddParameter("@rotation_z");
					var rotationW = command.CreateAndAddParameter("@rotation_w");
					var scaleX = command.CreateAndAddParameter("@scale_x");
					var scaleY = command.CreateAndAddParameter("@scale_y");
					var scaleZ = command.CreateAndAddParameter("@scale_z");
					var isPersistent = command.CreateAndAddParameter("@is_persistent");

					for (int i = 0; i < this.SpawnRequests.Count; i++) {
						var request = this.SpawnRequests[i];
						guid.Value = request.Guid.ToString();
						entityTid.Value = EntityLookup.GetTid(request.EntityId);
						sceneTid.Value = this.SceneTid;
						// The range enum is stored as its integer value, which is the same form
						// GetEntitiesInSegmentCommand filters on.
						worldSegmentDistanceTid.Value = (int)request.InMemoryRange;
						segmentIndexX.Value = request.SegmentIndexX;
						segmentIndexZ.Value = request.SegmentIndexZ;
						positionX.Value = request.Position.x;
						positionY.Value = request.Position.y;
						positionZ.Value = request.Position.z;
						rotationX.Value = request.Rotation.x;
						rotationY.Value = request.Rotation.y;
						rotationZ.Value = request.Rotation.z;
						rotationW.Value = request.Rotation.w;
						scaleX.Value = request.Scale.x;
						scaleY.Value = request.Scale.y;
						scaleZ.Value = request.Scale.z;
						isPersistent.Value = request.IsPersistent;

						// The statement runs once per request. An empty list runs nothing and
						// commits an empty transaction.
						command.ExecuteNonQuery();
					}

					transaction.Commit();
				}
			}

			// These flags are set only after Commit returns, so an exception leaves them at their
			// earlier values.
			HasRun = true;
			HasFailed = false;
		}
	}
}
