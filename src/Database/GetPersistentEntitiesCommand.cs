/*
 * Loads every entity instance marked persistent in a given scene, whatever its segment, with its
 * entity id, transform and data column. The scene id is bound as a parameter, and rows are mapped
 * onto EntityInstance and appended to the list GetResults returns.
 */
using Mono.Data.Sqlite;
using System.Collections.Generic;
using System.Data.Common;
using IXNOREN.Database.Models;
using IXNOREN.World;

namespace IXNOREN.Database
{
	public sealed class GetPersistentEntitiesCommand : DatabaseCommandBase
	{
		/// <summary>
		/// The is_persistent = 1 test matches the integer form of the flag, and rows whose
		/// entity_tid has no entity row drop out of the inner join.
		/// </summary>
		private const string CommandSql =
			@"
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
                i.data
            FROM entity_instance i
            INNER JOIN scene s ON s.scene_tid = i.scene_tid
            INNER JOIN entity e ON e.entity_tid = i.entity_tid
            WHERE 
                s.scene_id = @scene_id AND
                i.is_persistent = 1";

		private string SceneId;
		public override DatabaseCommandType CommandType => DatabaseCommandType.Custom;
		public override bool StoreResults => true;
		public override bool RunsOwnCommand => true;

		private List<EntityInstance> EntityRecordResults = new List<EntityInstance>();

		public GetPersistentEntitiesCommand(string sceneId)
		{
			SceneId = sceneId;
		}

		public override void RunCommand(DatabaseContext context)
		{
			using (SqliteCommand command = context.DbConnection.CreateCommand())
			{
				command.CommandText = CommandSql;
				SqliteCommandExtension.CreateAndAddParameter(command, "@scene_id", SceneId);

				IEnumerable<EntityInstance> results = context.ExecuteReader(command).DeserializePartialRows<EntityInstance>();
				// On a null row set the list stays empty and the command is marked failed.
				if (results == null)
				{
					HasFailed = true;
					return;
				}
					
				EntityRecordResults.AddRange(results);
			}
		}

		public List<EntityInstance> GetResults() => EntityRecordResults;
	}
}
