/*
 * Scene component that takes the Hud slot when it registers its layer.
 */
using System.Collections.Concurrent;

namespace IXNOREN.UI
{
    public sealed class GuiLayerHud : GuiLayerMonoBehaviour
    {
        public override GuiLayers Layer => GuiLayers.Hud;
    }
}
