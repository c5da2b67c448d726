/*
 * Builds a DELETE that removes the entity_instance row with this guid. An empty guid yields an
 * empty string instead of a statement.
 */
using System;

namespace IXNOREN.Database {
	public sealed class DeleteEntityInstanceCommand : DeleteDatabaseCommand {
		private Guid EntityGuid { get; }

		public DeleteEntityInstanceCommand(Guid entityGuid) {
			EntityGuid = entityGuid;
		}

		public override string CreateQuery() {
			if (EntityGuid == Guid.Empty)
				return String.Empty;

			return $"DELETE FROM entity_instance WHERE guid = '{EntityGuid}';";
		}
	}
}
