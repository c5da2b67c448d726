/*
 * A title-screen button that, after the base click handling, selects save slot 0 and then loads
 * the MainGame scene by name.
 */
using System;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace IXNOREN.UI
{
    [Serializable]
    public sealed class TitleScreenLoadGameButton : ButtonController, IPointerClickHandler
    {
        public override void OnPointerClick(PointerEventData eventData)
        {
            base.OnPointerClick(eventData);

            GameManager.Instance.Saves.CurrentSlot = 0;
            UnityEngine.SceneManagement.SceneManager.LoadScene("MainGame");
        }
    }
}
