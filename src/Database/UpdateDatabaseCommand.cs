/*
 * Base for update commands: it fixes the command type to Update and gives subclasses helpers that
 * append a column assignment to a query only when a value is present.
 */
namespace IXNOREN.Database
{
	public abstract class UpdateDatabaseCommand : DatabaseCommandBase
	{
		public override DatabaseCommandType CommandType => DatabaseCommandType.Update;
		public override bool StoreResults => false;
		public override bool RunsOwnCommand => false;

		protected void OptionalUpdateSet(ref string query, string column, object value)
		{
			if (value == null)
				return;

			query += System.FormattableString.Invariant($@", {column} = {value}");
		}
		/// <summary>
		/// This overload tests a separate condition for null, then writes value whether or not
		/// value itself is null.
		/// </summary>
		protected void OptionalUpdateSet(ref string query, string column, object condition, object value)
		{
			if (condition == null)
				return;

			query += System.FormattableString.Invariant($@", {column} = {value}");
		}
	}
}
