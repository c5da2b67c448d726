using System;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace IXNOREN.UI
{
    /**
     * Creates a new game and moves us to the main game scene.
     */
    [Serializable]
    public sealed class TitleScreenNewGameButton : ButtonController, IPointerClickHandler 
    {
        public string NewGameScene = null;

        public override void OnPointerClick(PointerEventData eventData)
        {
            base.OnPointerClick(eventData);

            // Deletes the save in slot 0, the same slot the load button uses, before the new scene
            // loads.
            GameManager.Instance.Saves.DeleteSave(0);
            // NewGameScene has to be set in the inspector; it defaults to null.
            UnityEngine.SceneManagement.SceneManager.LoadScene(NewGameScene);
        }
    }
}
