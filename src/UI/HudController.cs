/*
 * Registers this HUD with GuiManager and marks it ready, clearing the flag on destroy. Menu
 * visibility turns the HUD object on and off; deactivation doesn't run OnDestroy, so the
 * subscription survives and the HUD reappears when the menus close.
 */
using UnityEngine;

namespace IXNOREN.UI
{
    public sealed class HudController : IXNORENBehaviour
    {
        private void Start()
        {
            GuiManager.Instance.Hud = this;
            GuiManager.Instance.IsHudReady = true;
            Systems.Input.MenuVisibilityEvent += OnMenuVisibility;
        }

        private void OnDestroy()
        {
            GuiManager.Instance.IsHudReady = false;
            Systems.Input.MenuVisibilityEvent -= OnMenuVisibility;
        }

        private void OnMenuVisibility(bool visible)
        {
            // Hide the entire HUD if the menus are visible
            gameObject.SetActive(!visible);
        }
    }
}
