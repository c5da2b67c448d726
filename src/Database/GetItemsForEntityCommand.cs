/*
 * Loads every item instance owned by a given entity guid, together with its item id, into a list
 * that GetResults returns. The guid is written into the SQL text as a quoted string rather than
 * bound as a parameter.
 */
using Mono.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Data.Common;
using IXNOREN.Database.Models;

namespace IXNOREN.Database
{
	public sealed class GetItemsForEntityCommand : DatabaseCommandBase
	{
		public override DatabaseCommandType CommandType => DatabaseCommandType.Custom;
		public override bool RunsOwnCommand => true;
		public override bool StoreResults => true;

		public Guid EntityGuid { get; }
		private List<ItemInstance> ItemInstanceRecords = new List<ItemInstance>();
		public GetItemsForEntityCommand(Guid entityGuid)
		{
			EntityGuid = entityGuid;
		}

		public override void RunCommand(DatabaseContext context)
		{
			// Without an entity guid, the results made by this command are
			// likely to be too broad and irrelevant.
			if (EntityGuid == Guid.Empty)
			{
				// An empty guid ends the command as both run and failed, with the result list
				// still empty.
				HasFailed = true;
				HasRun = true;
				return;
			}

			using (SqliteCommand command = context.DbConnection.CreateCommand())
			{
				command.CommandText =
					$@"
                    SELECT i.item_id, ii.* FROM item_instance ii 
                    JOIN item i ON i.item_tid = ii.item_tid
                    WHERE ii.entity_guid = '{EntityGuid}';";

				// A null row set marks failure and leaves the list empty; HasRun is set on both
				// paths.
				IEnumerable<ItemInstance> results = context.ExecuteReader(command).DeserializePartialRows<ItemInstance>();
				if (results != null)
					ItemInstanceRecords.AddRange(results);
				else
					HasFailed = true;
			}

			HasRun = true;
		}

		public List<ItemInstance> GetResults() => ItemInstanceRecords;
	}
}
