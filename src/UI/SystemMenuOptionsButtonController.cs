/*
 * A menu button whose click override only runs the base ButtonController handling and adds nothing
 * of its own.
 */
using UnityEngine.EventSystems;

namespace IXNOREN.UI
{
    public sealed class SystemMenuOptionsButtonController : ButtonController
    {
        public override void OnPointerClick(PointerEventData eventData)
        {
            base.OnPointerClick(eventData);
        }
    }
}
