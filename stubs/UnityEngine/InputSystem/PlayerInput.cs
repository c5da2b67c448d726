// Stand-in for the Input System's PlayerInput component, with C# events as its notification
// behaviour: its actions asset, its default action map, and onActionTriggered for every action.
//
// The host sets it up as the scene would: AddComponent<PlayerInput>() on a prefab, set
// defaultActionMap (e.g. "Player"), then actions (an InputActionAsset built with
// AddActionMap/AddAction). While the component is enabled its input is active: the default map is
// enabled.
using System;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// Raises onActionTriggered for each started, performed and canceled of any action in its
    /// asset while enabled; a callback that throws is logged and the other callbacks still run.
    /// </summary>
    public class PlayerInput : MonoBehaviour
    {
        private InputActionMap CurrentActionMap;

        public event Action<InputAction.CallbackContext> onActionTriggered;

        public InputActionAsset actions { get; set; }

        /// <summary>
        /// The name of the map enabled while the component is.
        /// </summary>
        public string defaultActionMap { get; set; }

        private void OnEnable()
        {
            if (actions == null)
            {
                return;
            }

            CurrentActionMap = string.IsNullOrEmpty(defaultActionMap) ? null : actions.FindActionMap(defaultActionMap);
            CurrentActionMap?.Enable();

            // Hooked while enabled, so a copy made by Instantiate that shares the asset hears it too.
            actions.ActionTriggered += OnActionTriggered;
        }

        private void OnDisable()
        {
            CurrentActionMap?.Disable();
            CurrentActionMap = null;
            if (actions != null)
            {
                actions.ActionTriggered -= OnActionTriggered;
            }
        }

        private void OnActionTriggered(InputAction.CallbackContext context)
        {
            if (onActionTriggered == null)
            {
                return;
            }

            foreach (Action<InputAction.CallbackContext> callback in onActionTriggered.GetInvocationList())
            {
                try
                {
                    callback(context);
                }
                catch (Exception exception)
                {
                    Debug.LogError($"{exception.GetType().Name} while executing 'onActionTriggered' callbacks of '{context.action?.name}'");
                    Debug.LogException(exception);
                }
            }
        }
    }
}
