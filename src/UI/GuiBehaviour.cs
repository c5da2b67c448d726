namespace IXNOREN.UI
{
    /// <summary>
    /// Base for GUI components. GuiRoot calls RegisterEvents on every one under it, inactive ones
    /// included, once the scene is ready.
    /// </summary>
    public abstract class GuiBehaviour : IXNORENBehaviour
    {
        /// <summary>
        /// Subscribes to the game's events; does nothing unless overridden.
        /// </summary>
        public virtual void RegisterEvents()
        {
        }
    }
}
