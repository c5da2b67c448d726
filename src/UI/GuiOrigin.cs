namespace IXNOREN.UI
{
    /// <summary>
    /// Describes where the base position of a GuiScreen is located within the canvas.
    /// </summary>
    public enum GuiOrigin
    {
        /// <summary>
        /// Center is the default origin.
        /// </summary>
        Center,
        TopLeft
    }
}
