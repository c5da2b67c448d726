/*
 * A title-screen options button whose click only runs the base ButtonController handling.
 */
using System;
using UnityEngine.EventSystems;

namespace IXNOREN.UI
{
    [Serializable]
    public sealed class TitleScreenOptionsButton : ButtonController, IPointerClickHandler
    {
        public override void OnPointerClick(PointerEventData eventData)
        {
            base.OnPointerClick(eventData);
        }
    }
}
