// Stand-in for the Input System's PlayerInput component, with C# events as its notification
// behaviour: its actions asset, the current action map, and onActionTriggered for every action.
//
// The host sets it up as the scene would: AddComponent<PlayerInput>(), set defaultActionMap (e.g.
// "Player"), then actions (an InputActionAsset built with AddActionMap/AddAction). While the
// component is enabled its input is active: the current map (the default map until switched) is
// enabled. With no default map, no action is enabled until SwitchCurrentActionMap is called.
using System;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// Raises onActionTriggered for each started, performed and canceled of any action in its
    /// asset. Enabling the component activates input (enables the current map); disabling it
    /// deactivates input.
    /// </summary>
    public class PlayerInput : MonoBehaviour
    {
        private InputActionAsset Actions;
        private InputActionMap CurrentActionMap;

        public event Action<InputAction.CallbackContext> onActionTriggered;

        /// <summary>
        /// Setting another asset while input is active moves the activation to it.
        /// </summary>
        public InputActionAsset actions
        {
            get => Actions;
            set
            {
                if (Actions == value)
                {
                    return;
                }

                var wasActive = inputIsActive;
                if (wasActive)
                {
                    DeactivateInput();
                }

                Actions = value;
                CurrentActionMap = null;

                if (wasActive)
                {
                    ActivateInput();
                }
            }
        }

        /// <summary>
        /// The name of the map made current when input activates with no current map.
        /// </summary>
        public string defaultActionMap { get; set; }

        /// <summary>
        /// Setting it while input is active disables the old map and enables the new one.
        /// </summary>
        public InputActionMap currentActionMap
        {
            get => CurrentActionMap;
            set
            {
                if (CurrentActionMap == value)
                {
                    return;
                }

                if (inputIsActive)
                {
                    CurrentActionMap?.Disable();
                    value?.Enable();
                }

                CurrentActionMap = value;
            }
        }

        public bool inputIsActive { get; private set; }

        public void ActivateInput()
        {
            inputIsActive = true;

            if (CurrentActionMap == null && Actions != null && !string.IsNullOrEmpty(defaultActionMap))
            {
                CurrentActionMap = Actions.FindActionMap(defaultActionMap);
            }

            CurrentActionMap?.Enable();

            // Hooked while active, so a copy made by Instantiate that shares the asset hears it too.
            if (Actions != null)
            {
                Actions.ActionTriggered -= OnActionTriggered;
                Actions.ActionTriggered += OnActionTriggered;
            }
        }

        public void DeactivateInput()
        {
            CurrentActionMap?.Disable();
            if (Actions != null)
            {
                Actions.ActionTriggered -= OnActionTriggered;
            }
            inputIsActive = false;
        }

        public void SwitchCurrentActionMap(string mapNameOrId)
        {
            if (Actions == null)
            {
                throw new InvalidOperationException($"Cannot switch to actions '{mapNameOrId}'; input is not enabled");
            }

            currentActionMap = Actions.FindActionMap(mapNameOrId, true);
        }

        private void OnEnable()
        {
            ActivateInput();
        }

        private void OnDisable()
        {
            DeactivateInput();
        }

        private void OnActionTriggered(InputAction.CallbackContext context)
        {
            InputAction.InvokeSafely(onActionTriggered, context, "onActionTriggered");
        }
    }
}
