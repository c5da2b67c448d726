/*
 * A title-screen button that quits the application after the base click handling; Application.Quit
 * is ignored in the editor.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace IXNOREN.UI
{
    /**
     * Quits the game completely.
     */
    [Serializable]
    public sealed class TitleScreenQuitButton : ButtonController, IPointerClickHandler
    {
        public override void OnPointerClick(PointerEventData eventData)
        {
            base.OnPointerClick(eventData);
            Application.Quit();
        }
    }
}
