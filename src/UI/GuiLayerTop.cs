/*
 * Scene component that takes the Top slot when it registers its layer.
 */
using System.Collections.Concurrent;

namespace IXNOREN.UI
{
    public sealed class GuiLayerTop : GuiLayerMonoBehaviour
    {
        public override GuiLayers Layer => GuiLayers.Top;
    }
}
