/*
 * Scene component that takes the Bottom slot when it registers its layer.
 */
using System.Collections.Concurrent;

namespace IXNOREN.UI
{
    public sealed class GuiLayerBottom : GuiLayerMonoBehaviour
    {
        public override GuiLayers Layer => GuiLayers.Bottom;
    }
}
