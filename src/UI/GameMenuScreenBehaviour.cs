/*
 * Base for full-screen game menus. Opening one pauses the game, closes every other GUI screen, and
 * moves the screen veil to this menu's page. Closing it lifts the pause.
 */
using UnityEngine;

namespace IXNOREN.UI
{
    public abstract class GameMenuScreenBehaviour : GuiScreenBehaviour
    {
        public ScreenVeilController ScreenVeil;

        public abstract GameMenuScreens.GameMenuScreen GameMenuScreen { get; }

        public override void OnOpen()
        {
            base.OnOpen();

            GameManager.Instance.RequestPause(true);

            // Closing others by this screen's Id keeps only one menu open at a time.
            GuiManager.Instance.Screens.CloseAllExcept(Id);

            if( ScreenVeil == null )
                return;

            // The veil is switched only when it is on another screen, so reopening the same menu
            // does not trigger a transition.
            if (ScreenVeil.CurrentMenuScreen != GameMenuScreen )
                ScreenVeil.ToScreen(GameMenuScreen);
        }

        public override void OnClose()
        {
            base.OnClose();

            GameManager.Instance.RequestPause(false);
        }
    }
}
