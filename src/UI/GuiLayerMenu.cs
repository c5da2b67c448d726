/*
 * Scene component that takes the Menu slot when it registers its layer.
 */
using System.Collections.Concurrent;

namespace IXNOREN.UI
{
    public sealed class GuiLayerMenu : GuiLayerMonoBehaviour
    {
        public override GuiLayers Layer => GuiLayers.Menu;
    }
}
