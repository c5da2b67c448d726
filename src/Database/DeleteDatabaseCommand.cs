namespace IXNOREN.Database {
	/// <summary>
	/// Base of delete commands, which build a query string and return no rows.
	/// </summary>
	public abstract class DeleteDatabaseCommand : DatabaseCommandBase {
		public override DatabaseCommandType CommandType => DatabaseCommandType.Delete;
		public override bool StoreResults => false; // A delete query will not yield anything to store.
		public override bool RunsOwnCommand => false;
	}
}
