/*
 * A pause-menu options button whose click only runs the base ButtonController handling.
 */
using System;
using UnityEngine.EventSystems;
using IXNOREN.Input;

namespace IXNOREN.UI
{
    [Serializable]
    public sealed class PauseOptionsButton : ButtonController, IPointerClickHandler
    {
        public override void OnPointerClick(PointerEventData eventData)
        {
            base.OnPointerClick(eventData);
        }
    }
}
