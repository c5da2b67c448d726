namespace IXNOREN.UI
{
    /// <summary>
    /// Represents a common interface for getting the layer of GUI elements.
    /// </summary>
    public interface IGuiLayer
    {
        /// <summary>
        /// The layer that the GUI element should be rendered on.
        /// </summary>
        public GuiLayers Layer { get; }
    }
}
