/*
 * Scene component that takes the Tooltip slot when it registers its layer.
 */
using System.Collections.Concurrent;

namespace IXNOREN.UI
{
    public sealed class GuiLayerTooltip : GuiLayerMonoBehaviour
    {
        public override GuiLayers Layer => GuiLayers.Tooltip;
    }
}
