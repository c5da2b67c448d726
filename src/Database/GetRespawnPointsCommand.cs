/*
 * Finds entity instances in every scene whose data text contains RespawnPointFlag and keeps them
 * for GetResults. The match is a substring LIKE on the data column, so the text qualifies wherever
 * it appears within the data.
 */
using Mono.Data.Sqlite;
using System.Collections.Generic;
using System.Data.Common;
using IXNOREN.Database.Models;

namespace IXNOREN.Database
{
	public sealed class GetRespawnPointsCommand : DatabaseCommandBase
	{
		private const string CommandSql =
			@"
            SELECT
                i.guid,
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
            WHERE
                i.data IS NOT NULL AND
                i.data LIKE '%RespawnPointFlag%'";

		public override DatabaseCommandType CommandType => DatabaseCommandType.Custom;
		public override bool StoreResults => true;
		public override bool RunsOwnCommand => true;

		private List<EntityInstance> RespawnPointEntities = new List<EntityInstance>();

		public GetRespawnPointsCommand()
		{
		}

		public override void RunCommand(DatabaseContext context)
		{
			using (SqliteCommand command = context.DbConnection.CreateCommand())
			{
				command.CommandText = CommandSql;

				// A null row set is not treated as failure here. The list simply stays empty, and
				// HasFailed is forced to false, so once RunCommand returns the run reads as
				// successful.
				IEnumerable<EntityInstance> results = context.ExecuteReader(command).DeserializePartialRows<EntityInstance>();
				if (results != null)
					RespawnPointEntities.AddRange(results);
			}

			HasFailed = false;
			HasRun = true;
		}

		public List<EntityInstance> GetResults() => RespawnPointEntities ?? new List<EntityInstance>();
	}
}
