/*
 * Defines the pause menu screen: its id is "PauseMenu", the "Pause" action opens it, and it is
 * System in the menu cycle. While it is on top, input is in menu mode.
 */
using IXNOREN.Input;

namespace IXNOREN.UI
{
    public sealed class SystemMenuScreen : GameMenuScreenBehaviour
    {
        public override string Id => "PauseMenu";
        public override InputMode InputOverride => InputMode.Menu;
        public override GameMenuScreens.GameMenuScreen GameMenuScreen => GameMenuScreens.GameMenuScreen.System;
        public override string Hotkey => "Pause";

        public SystemMenuScreen()
        {
        }
    }
}
