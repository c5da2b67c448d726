// Stand-in for the Input System's InputActionMap: a named group of actions, enabled and disabled
// together, with actionTriggered for any of its actions.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// A named list of actions. Enable and Disable act on each action; actionTriggered is raised
    /// after each phase change of any of them. Names are looked up ignoring case.
    /// </summary>
    public sealed class InputActionMap
    {
        internal readonly List<InputAction> Actions = new List<InputAction>();

        public InputActionMap(string name = null)
        {
            this.name = name;
        }

        public string name { get; }

        public InputActionAsset asset { get; internal set; }

        public ReadOnlyArray<InputAction> actions => new ReadOnlyArray<InputAction>(Actions.ToArray());

        /// <summary>
        /// True while any of the map's actions is enabled.
        /// </summary>
        public bool enabled => Actions.Any(action => action.enabled);

        public event Action<InputAction.CallbackContext> actionTriggered;

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            var action = Actions.FirstOrDefault(a => string.Equals(a.name, actionNameOrId, StringComparison.OrdinalIgnoreCase));
            if (action == null && throwIfNotFound)
            {
                throw new ArgumentException($"No action '{actionNameOrId}' in map '{name}'", nameof(actionNameOrId));
            }

            return action;
        }

        public void Enable()
        {
            foreach (var action in Actions)
            {
                action.Enable();
            }
        }

        public void Disable()
        {
            foreach (var action in Actions)
            {
                action.Disable();
            }
        }

        internal void RaiseActionTriggered(InputAction.CallbackContext context)
        {
            InputAction.InvokeSafely(actionTriggered, context, "actionTriggered");
            asset?.RaiseActionTriggered(context);
        }
    }
}
