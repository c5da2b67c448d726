/*
 * Fetches one gui_view row by its view id and exposes it through GetResults after RunCommand. The
 * id is bound as a parameter, rows are mapped onto GuiView, and only the first is kept; no rows or
 * a null row set marks the command failed and leaves the result null.
 */
using Mono.Data.Sqlite;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using IXNOREN.Database.Models;

namespace IXNOREN.Database
{
	public sealed class GetGuiViewCommand : DatabaseCommandBase
	{
		private const string CommandSql =
			@"
            SELECT
                v.gui_view_tid,
                v.gui_view_id,
                v.gui_resource_id,
                v.gui_previous_resource_id,
                v.gui_resource_type_tid
            FROM gui_view v
            WHERE
                v.gui_view_id = @gui_view_id";

		private GuiView GuiViewResult;
		private string GuiViewId;
		public override DatabaseCommandType CommandType => DatabaseCommandType.Custom;
		public override bool StoreResults => true;
		public override bool RunsOwnCommand => true;

		public GetGuiViewCommand(string guiViewId)
		{
			GuiViewId = guiViewId;
		}

		public override void RunCommand(DatabaseContext context)
		{
			using (SqliteCommand command = context.DbConnection.CreateCommand())
			{
				command.CommandText = CommandSql;
				SqliteCommandExtension.CreateAndAddParameter(command, "@gui_view_id", GuiViewId);

				// The null-conditional stops ToList from running when deserialization yields null,
				// so that case falls through to the failure flag below.
				List<GuiView> records = context.ExecuteReader(command).DeserializePartialRows<GuiView>()?.ToList();
				if (records != null && records.Count > 0)
				{
					GuiViewResult = records[0];
					return;
				}

				HasFailed = true;
			}
		}

		public GuiView GetResults() => GuiViewResult;
	}
}
