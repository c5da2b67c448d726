using UnityEngine;

namespace IXNOREN.UI
{
    public sealed class HudController : IXNORENBehaviour
    {
        private void Start()
        {
            GuiManager.Instance.Hud = this;
            Systems.Input.MenuVisibilityEvent += OnMenuVisibility;
        }

        private void OnDestroy()
        {
            Systems.Input.MenuVisibilityEvent -= OnMenuVisibility;
        }

        private void OnMenuVisibility(bool visible)
        {
            // Hide the entire HUD if the menus are visible
            gameObject.SetActive(!visible);
        }
    }
}
