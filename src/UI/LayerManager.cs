/*
 * Holds at most one IGuiLayer for each GuiLayers value; lookups of an empty slot return null.
 */
using System.Collections.Concurrent;

namespace IXNOREN.UI
{
    public sealed class LayerManager
    {
        ConcurrentDictionary<GuiLayers, IGuiLayer> Layers { get; set; } = new ConcurrentDictionary<GuiLayers, IGuiLayer>();

        
        public void Register(IGuiLayer layer)
        {
            if (layer == null)
            {
                return;
            }

            // A null layer is ignored; a second layer with the same value overwrites the first.
            Layers[layer.Layer] = layer;
        }


        public IGuiLayer Get(GuiLayers layer)
        {
            if (!Layers.ContainsKey(layer))
            {
                return null;
            }

            return Layers[layer];
        }
    }
}
