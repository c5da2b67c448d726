/*
 * Loads every entity_instance row of one entity type in one scene. The joins to the scene and
 * entity tables let callers pass string ids rather than numeric keys. RunCommand binds both ids as
 * parameters, reads the rows through the context and deserializes them into EntityInstance models.
 * GetResults returns the list those models are added to.
 */
using System.Collections.Generic;
using Mono.Data.Sqlite;
using IXNOREN.Database.Models;

namespace IXNOREN.Database {
    public sealed class GetEntitiesCommand : DatabaseCommandBase {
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
                e.entity_id = @entity_id";

		public override DatabaseCommandType CommandType => DatabaseCommandType.Custom;
		public override bool StoreResults => true;
		public override bool RunsOwnCommand => true;
		private string EntityId;
		private string SceneId;
		/// <summary>
		/// The list starts empty, so GetResults returns an empty list before RunCommand runs or
		/// when no rows come back.
		/// </summary>
		private List<EntityInstance> EntityRecordResults = new List<EntityInstance>();

		public GetEntitiesCommand(string entityId, string sceneId) {
			this.EntityId = entityId;
			this.SceneId = sceneId;
		}

		public override void RunCommand(DatabaseContext context) {
			using (SqliteCommand command = context.DbConnection.CreateCommand()) {
				command.CommandText = CommandSql;
				command.CreateAndAddParameter("@scene_id").Value = this.SceneId;
				command.CreateAndAddParameter("@entity_id").Value = this.EntityId;

				var results = context.ExecuteReader(command).DeserializePartialRows<EntityInstance>();
				// A null result adds nothing. HasFailed is still set to false below either way.
				if (results != null)
					this.EntityRecordResults.AddRange(results);
			}

			this.HasFailed = false;
			this.HasRun = true;
		}

		/// <summary>
		/// Returns the command's own list itself, not a copy.
		/// </summary>
		public List<EntityInstance> GetResults() => this.EntityRecordResults;
	}
}
