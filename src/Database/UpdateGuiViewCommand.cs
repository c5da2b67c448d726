/*
 * Builds a fixed SQL UPDATE for one gui_view row from a view id, resource id, previous resource id
 * and resource type.
 */
using System;

using IXNOREN.UI;


namespace IXNOREN.Database
{
    public sealed class UpdateGuiViewCommand : DatabaseCommandBase
    {
        public override DatabaseCommandType CommandType => DatabaseCommandType.Update;

        public override bool StoreResults => false;
        public override bool RunsOwnCommand => false;

        private const string CommandSql = @"
            UPDATE gui_view
            SET
                gui_resource_id = '{0}',
                gui_previous_resource_id = '{1}',
                gui_resource_type_tid = {2}
            WHERE
                gui_view_id = '{3}';";


        private string ViewId { get; }
        private string ResourceId { get; }
        private string PreviousResourceId { get; }
        private int ResourceTypeTid { get; }

        public UpdateGuiViewCommand(string viewId, string resourceId, string previousResourceId, GuiResourceType resourceType)
        {
            ViewId = viewId;
            ResourceId = resourceId;
            PreviousResourceId = previousResourceId;
            // Offset by one, so the enum member with value 0 is stored as tid 1.
            ResourceTypeTid = (int)resourceType + 1;
        }

        public override string CreateQuery()
        {
            // Single quotes are doubled to escape them in SQL literals; a null id passes through
            // as null, which string.Format writes as an empty string, giving '' rather than NULL.
            return string.Format(CommandSql, ResourceId?.Replace("'", "''"), PreviousResourceId?.Replace("'", "''"),
                ResourceTypeTid, ViewId?.Replace("'", "''"));
        }
    }
}
