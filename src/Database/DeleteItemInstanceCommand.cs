/*
 * Builds a DELETE that removes the item_instance row with this guid. An empty guid yields an empty
 * string instead of a statement.
 */
using System;

namespace IXNOREN.Database {
	public sealed class DeleteItemInstanceCommand : DeleteDatabaseCommand {
		private System.Guid ItemGuid { get; }

		public DeleteItemInstanceCommand(System.Guid itemGuid) {
			ItemGuid = itemGuid;
		}

		public override string CreateQuery() {
			if (ItemGuid == System.Guid.Empty)
				return String.Empty;

			return $"DELETE FROM item_instance WHERE guid = '{ItemGuid}';";
		}
	}
}
