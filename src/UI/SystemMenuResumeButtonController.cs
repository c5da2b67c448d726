/*
 * A menu button that runs the base click handling and then closes every open screen, from the top
 * of the stack down.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace IXNOREN.UI
{
    public sealed class SystemMenuResumeButtonController : ButtonController
    {
        public override void OnPointerClick(PointerEventData eventData)
        {
            base.OnPointerClick(eventData);
            GuiManager.Instance.Screens.CloseAll();
        }
    }
}
