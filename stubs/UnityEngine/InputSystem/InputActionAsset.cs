// Stand-in for the Input System's InputActionAsset: the action maps of a player's input, with
// lookups of maps and actions by name.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// Holds action maps (added with InputActionSetupExtensions.AddActionMap). FindAction takes an
    /// action name, searched in every map in order, or "map/action". Names are looked up ignoring
    /// case.
    /// </summary>
    public class InputActionAsset : ScriptableObject
    {
        internal readonly List<InputActionMap> Maps = new List<InputActionMap>();

        /// <summary>
        /// Raised after a phase change of any action in any of the asset's maps; PlayerInput
        /// listens here.
        /// </summary>
        internal event Action<InputAction.CallbackContext> ActionTriggered;

        public ReadOnlyArray<InputActionMap> actionMaps => new ReadOnlyArray<InputActionMap>(Maps.ToArray());

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            var map = Maps.FirstOrDefault(m => string.Equals(m.name, nameOrId, StringComparison.OrdinalIgnoreCase));
            if (map == null && throwIfNotFound)
            {
                throw new ArgumentException($"Cannot find action map '{nameOrId}' in '{this}'", nameof(nameOrId));
            }

            return map;
        }

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            InputAction action = null;

            var slash = actionNameOrId?.IndexOf('/') ?? -1;
            if (slash >= 0)
            {
                action = FindActionMap(actionNameOrId.Substring(0, slash))?.FindAction(actionNameOrId.Substring(slash + 1));
            }
            else
            {
                foreach (var map in Maps)
                {
                    action = map.FindAction(actionNameOrId);
                    if (action != null)
                    {
                        break;
                    }
                }
            }

            if (action == null && throwIfNotFound)
            {
                throw new ArgumentException($"No action '{actionNameOrId}' in '{this}'", nameof(actionNameOrId));
            }

            return action;
        }

        public void Enable()
        {
            foreach (var map in Maps)
            {
                map.Enable();
            }
        }

        public void Disable()
        {
            foreach (var map in Maps)
            {
                map.Disable();
            }
        }

        internal void RaiseActionTriggered(InputAction.CallbackContext context)
        {
            ActionTriggered?.Invoke(context);
        }
    }
}
