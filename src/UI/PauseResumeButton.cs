using System;
using UnityEngine.EventSystems;

namespace IXNOREN.UI
{
    /**
     * Resumes the game by closing the pause menu screen.
     */
    [Serializable]
    public sealed class PauseResumeButton : ButtonController, IPointerClickHandler
    {
        public override void OnPointerClick(PointerEventData eventData)
        {
            base.OnPointerClick(eventData);
            // Closing by id goes through PauseMenuScreen.OnClose, and that is what unpauses the
            // game; the string must match PauseMenuScreen.Id.
            GuiManager.Instance.Screens.Close("PauseMenu");
        }
    }
}
