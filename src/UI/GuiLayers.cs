namespace IXNOREN.UI
{
    /// <summary>
    /// Describes the rendering order of GUI elements.  Each value represents a different way of organizing the
    /// Canvas component's sort order.
    /// </summary>
    public enum GuiLayers
    {
        /// <summary>
        /// Values run from back to front, so a higher value draws on top.
        /// </summary>
        Bottom,
        Hud,
        Menu,
        Tooltip,
        Top
    }
}
