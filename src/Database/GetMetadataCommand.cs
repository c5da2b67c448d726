/*
 * Reads the save metadata (first and last save times and time played) from the metadata table into
 * a Metadata object. Only the first row is taken, and a missing row or a null row set marks the
 * command failed with a null result.
 */
using Mono.Data.Sqlite;
using System.Data.Common;
using System.Linq;
using IXNOREN.Database.Models;

namespace IXNOREN.Database
{
	public sealed class GetMetadataCommand : DatabaseCommandBase
	{
		private const string CommandSql =
			@"
            SELECT
                m.first_save_datetime,
                m.last_save_datetime,
                m.time_played
            FROM metadata m
            LIMIT 1;";

		private Metadata MetadataResult;
		public override DatabaseCommandType CommandType => DatabaseCommandType.Custom;
		public override bool StoreResults => true;
		public override bool RunsOwnCommand => true;

		public override void RunCommand(DatabaseContext context)
		{
			using (SqliteCommand command = context.DbConnection.CreateCommand())
			{
				command.CommandText = CommandSql;

				MetadataResult = context.ExecuteReader(command).DeserializePartialRows<Metadata>()?.FirstOrDefault();
				if (MetadataResult == null)
					HasFailed = true;
			}
		}

		public Metadata GetResult() => MetadataResult;
	}
}
