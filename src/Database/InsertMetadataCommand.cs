/*
 * Inserts the first metadata row, setting both save times to the moment the command was built and
 * time played to zero.
 */
using System;

namespace IXNOREN.Database
{
	public sealed class InsertMetadataCommand : DatabaseCommandBase
	{
		public const string CommandSql = "INSERT OR IGNORE INTO metadata (first_save_datetime, last_save_datetime, time_played) VALUES ('{0}', '{1}', {2});";
		private DateTime FirstSave;
		public override DatabaseCommandType CommandType => DatabaseCommandType.Insert;
		public override bool StoreResults => false;
		public override bool RunsOwnCommand => false;

		public InsertMetadataCommand()
		{
			FirstSave = DateTime.Now;
		}

		public override string CreateQuery()
		{
			// Formatting the timestamp through string.Format uses the current culture.
			return string.Format(CommandSql, FirstSave, FirstSave, 0f);
		}
	}
}
