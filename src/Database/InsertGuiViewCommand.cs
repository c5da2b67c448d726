/*
 * Inserts a gui_view row holding only a view id, which CreateQuery formats into the SQL text;
 * INSERT OR IGNORE skips a row that conflicts with an existing one.
 */
namespace IXNOREN.Database
{
	public sealed class InsertGuiViewCommand : DatabaseCommandBase
	{
		private const string CommandSql =
			"INSERT OR IGNORE INTO gui_view (gui_view_id) VALUES ('{0}');";
		public override DatabaseCommandType CommandType => DatabaseCommandType.Insert;
		public override bool StoreResults => false;
		public override bool RunsOwnCommand => false;

		private string ViewId { get; }
		public InsertGuiViewCommand(string viewId)
		{
			ViewId = viewId;
		}

		public override string CreateQuery()
		{
			return string.Format(CommandSql, ViewId);
		}
	}
}
