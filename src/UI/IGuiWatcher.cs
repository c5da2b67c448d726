namespace IXNOREN.UI
{
    /// <summary>
    /// Defines the interface for elements that can watch a GuiView.
    /// </summary>
    public interface IGuiWatcher
    {
        /// <summary>
        /// The GuiView currently being watched.  May be null.
        /// </summary>
        public GuiView GuiView { get; }

        /// <summary>
        /// Sets a new GuiView for this watcher.
        /// </summary>
        public void SetWatchedView(GuiView view);

        /// <summary>
        /// Handles when the resource attached to the view is changed.
        /// </summary>
        public void OnViewResourceModified(GuiView view);
    }
}
