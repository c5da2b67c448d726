/*
 * A pause-menu button that runs the base click handling and then asks the game manager to quit.
 */
using System;
using UnityEngine.EventSystems;
using IXNOREN.Input;

namespace IXNOREN.UI
{
    /**
     * Quits the game.
     */
    [Serializable]
    public sealed class PauseQuitButton : ButtonController, IPointerClickHandler
    {
        public override void OnPointerClick(PointerEventData eventData)
        {
            base.OnPointerClick(eventData);
            GameManager.Instance.Quit();
        }
    }
}
