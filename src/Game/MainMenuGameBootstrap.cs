/*
 * Bootstraps the game manager and needs no further setup once it is ready.
 */
#nullable enable
using IXNOREN.Utils;

namespace IXNOREN.Game
{
    public sealed class MainMenuGameBootstrap : GameBootstrapBase
    {
        protected override void OnGameManagerReady() { }
    }
}
