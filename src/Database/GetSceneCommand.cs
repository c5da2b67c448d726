/*
 * Reads one scene row, with its clock and wind settings, by its numeric key. The scene id given to
 * the constructor is turned into that key through SceneLookup when the command is built, not when
 * it runs. The key is bound as a parameter and only the first row is kept; no row or a null row
 * set marks the command failed.
 */
using Mono.Data.Sqlite;
using System.Data.Common;
using System.Linq;
using IXNOREN.Database.Models;

namespace IXNOREN.Database
{
	public sealed class GetSceneCommand : DatabaseCommandBase
	{
		private const string CommandSql = 
			@"
            SELECT
                s.scene_tid,
                s.scene_id,
                s.clock_elapsed,
                s.clock_rate,
                s.wind_direction_x,
                s.wind_direction_z,
                s.wind_speed,
                s.wind_strength
            FROM scene s
            WHERE
                s.scene_tid = @scene_tid";

		private int SceneTid;
		private Models.Scene SceneResult;
		public override DatabaseCommandType CommandType => DatabaseCommandType.Custom;
		public override bool StoreResults => true;
		public override bool RunsOwnCommand => true;

		public GetSceneCommand(string sceneId)
		{
			SceneTid = SceneLookup.GetTid(sceneId);
		}

		public override void RunCommand(DatabaseContext context)
		{
			using (SqliteCommand command = context.DbConnection.CreateCommand())
			{
				command.CommandText = CommandSql;
				SqliteCommandExtension.CreateAndAddParameter(command, "@scene_tid", SceneTid);

				SceneResult = context.ExecuteReader(command).DeserializePartialRows<Models.Scene>()?.FirstOrDefault();
				if (SceneResult == null)
					HasFailed = true;
			}
		}

		public Models.Scene GetResult() => SceneResult;
	}
}
