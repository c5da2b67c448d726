/*
 * Base for UI elements that read pointer input directly from the player input actions. Each action
 * must pass an activity check and an accepted-mode check. Click, AltClick and Point then become
 * down, click, alt-click, enter, exit and move calls that subclasses override. Hover follows the
 * topmost GUI element reported under the mouse, and it is re-checked on every Point event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using IXNOREN.UI;

namespace IXNOREN.Input
{
    public abstract class UIInputHandlerBase : IXNORENBehaviour
    {
        private RectTransform RectTransform;

        /// <summary>
        /// Enter and exit set IsHovered. WasMouseInside changes only on Point input, so disabling
        /// clears IsHovered but not WasMouseInside.
        /// </summary>
        public bool IsHovered;
        public bool AcceptInputInactive;

        private bool WasMouseInside;

        /// <summary>
        /// An empty set blocks every action, so subclasses add the modes they work in.
        /// </summary>
        public HashSet<InputMode> AcceptedInputModes = new HashSet<InputMode>();

        protected virtual void Start()
        {
            Systems.UnityPlayerInput.onActionTriggered += OnInput;
            RectTransform = gameObject.GetComponent<RectTransform>();
        }

        protected virtual void OnDestroy()
        {
            if (Systems == null)
                return;

            // A default context stands in for a real event, so an element that goes away does not
            // stay marked as hovered.
            if (IsHovered) OnPointerExit(new InputAction.CallbackContext());
            Systems.UnityPlayerInput.onActionTriggered -= OnInput;
        }

        protected virtual void OnDisable()
        {
            if (IsHovered) OnPointerExit(new InputAction.CallbackContext());
        }

        protected virtual void OnInput(InputAction.CallbackContext context)
        {
            // The subscription outlives deactivation, so this check drops input for inactive
            // objects unless AcceptInputInactive is set.
            if (!gameObject.activeSelf && !AcceptInputInactive)
                return;

            if (!AcceptedInputModes.Contains(Systems.Input.CurrentMode))
                return;

            switch (context.action.name) {
                case "Click":
                    CaptureMouseClick(context);
                    return;
                case "AltClick":
                    CaptureMouseAltClick(context);
                    return;
                case "Point":
                    CaptureMouseEnterExit(context);
                    OnMouseMove(context);
                    return;
                default:
                    OnOtherInput(context);
                    return;
            }
        }

        private void CaptureMouseClick(InputAction.CallbackContext context)
        {
            // Clicks count only if the last Point event found the pointer over this element. A
            // release calls OnPointerClick, and any other phase calls OnPointerDown.
            if (!WasMouseInside)
                return;

            if (context.canceled) {
                OnPointerClick(context);
                return;
            }

            OnPointerDown(context);
        }

        private void CaptureMouseAltClick(InputAction.CallbackContext context)
        {
            // Alt clicks fire only on release.
            if (!WasMouseInside || !context.canceled)
                return;

            OnPointerAltClick(context);
        }

        private void CaptureMouseEnterExit(InputAction.CallbackContext context)
        {
            // Compares against this exact GameObject, so a child element reported on top counts as
            // outside.
            var isMouseInside = GuiManager.Instance.GetFirstUnderMouse()?.GameObject == gameObject;

            if (isMouseInside && !WasMouseInside) {
                OnPointerEnter(context);
            } else if (!isMouseInside && WasMouseInside) {
                OnPointerExit(context);
            }

            WasMouseInside = isMouseInside;
        }

        protected virtual void OnMouseMove(InputAction.CallbackContext context)
        {
        }

        protected virtual void OnPointerEnter(InputAction.CallbackContext context)
        {
            IsHovered = true;
        }

        protected virtual void OnPointerExit(InputAction.CallbackContext context)
        {
            IsHovered = false;
        }

        protected virtual void OnPointerClick(InputAction.CallbackContext context)
        {
        }

        protected virtual void OnPointerAltClick(InputAction.CallbackContext context)
        {
        }

        protected virtual void OnPointerDown(InputAction.CallbackContext context)
        {
        }

        protected virtual void OnOtherInput(InputAction.CallbackContext context)
        {
        }
    }
}
