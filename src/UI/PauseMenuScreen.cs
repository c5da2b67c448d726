/*
 * The pause menu screen, opened by the Pause hotkey with menu input. It asks the game manager to
 * pause when opened and to unpause when closed.
 */
using IXNOREN.Input;

namespace IXNOREN.UI
{
    /**
     * Requests a pause state change when opened and unpauses when closed.
     */
    public sealed class PauseMenuScreen : GuiScreenBehaviour
    {
        public override string Id => "PauseMenu";

        public override InputMode InputOverride => InputMode.Menu;

        public override string Hotkey => "Pause";

        public override void OnOpen()
        {
            base.OnOpen();
            GameManager.Instance.RequestPause(true);

        }

        public override void OnClose()
        {
            base.OnClose();
            GameManager.Instance.RequestPause(false);
        }
    }
}
