using System.Collections.Concurrent;

namespace IXNOREN.UI
{
    /// <summary>
    /// A GUI layer component that registers with the layer manager.
    /// </summary>
    public abstract class GuiLayerMonoBehaviour : IXNORENBehaviour, IGuiLayer
    {
        protected virtual void Awake()
        {
            // Registers when the scene instance wakes; a later layer of the same kind replaces the
            // earlier one.
            GuiManager.Instance.Layers.Register(this);
        }

        public abstract GuiLayers Layer { get; }
    }
}
