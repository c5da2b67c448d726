/*
 * A pause-menu button whose click only runs the base ButtonController handling; it adds no
 * behaviour of its own.
 */
using System;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace IXNOREN.UI
{
    [Serializable]
    public sealed class PauseMainMenuButton : ButtonController, IPointerClickHandler
    {
        public override void OnPointerClick(PointerEventData eventData)
        {
            base.OnPointerClick(eventData);
        }
    }
}
