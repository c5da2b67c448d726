/*
 * A menu button that runs the base click handling and then asks GameManager to quit the game.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace IXNOREN.UI
{
    public sealed class SystemMenuQuitButtonController : ButtonController
    {
        public override void OnPointerClick(PointerEventData eventData)
        {
            base.OnPointerClick(eventData);
            GameManager.Instance.Quit();
        }
    }
}
