/*
 * A menu button that runs the base click handling and then requests a runtime save through
 * GameManager's save system.
 */
using IXNOREN.SaveLoad;
using UnityEngine;
using UnityEngine.EventSystems;

namespace IXNOREN.UI
{
    public sealed class SystemMenuSaveButtonController : ButtonController
    {
        public override void OnPointerClick(PointerEventData eventData)
        {
            base.OnPointerClick(eventData);
            GameManager.Instance.Saves.SaveGame(SaveAction.Runtime);
        }
    }
}
