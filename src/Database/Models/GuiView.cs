/*
 * Holds one GUI view row, whose property names match column names for reflective deserialisation.
 */
using IXNOREN.UI;

namespace IXNOREN.Database.Models
{
    public sealed class GuiView
    {
        public int gui_view_tid { get; set; }
        public string gui_view_id { get; set; }
        public string gui_resource_id { get; set; }
        public string gui_previous_resource_id { get; set; }
        public int gui_resource_type_tid { get; set; }

        /// <summary>
        /// The stored tid is one higher than the enum value: tid 1 becomes value 0.
        /// </summary>
        public GuiResourceType GuiResourceType => (GuiResourceType)(gui_resource_type_tid - 1);
    }
}
