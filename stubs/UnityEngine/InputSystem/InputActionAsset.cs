// Stand-in for the Input System's InputActionAsset: the action maps of a player's input, with
// lookups of maps and actions by name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// Holds action maps (added with InputActionSetupExtensions.AddActionMap). FindAction searches
    /// every map in order. Names are looked up ignoring case.
    /// </summary>
    public class InputActionAsset : ScriptableObject
    {
        internal readonly List<InputActionMap> Maps = new List<InputActionMap>();

        /// <summary>
        /// Raised after a phase change of any action in any of the asset's maps; PlayerInput
        /// listens here.
        /// </summary>
        internal event Action<InputAction.CallbackContext> ActionTriggered;

        public InputActionMap FindActionMap(string nameOrId)
        {
            return Maps.FirstOrDefault(m => string.Equals(m.name, nameOrId, StringComparison.OrdinalIgnoreCase));
        }

        public InputAction FindAction(string actionNameOrId)
        {
            return Maps.Select(map => map.FindAction(actionNameOrId)).FirstOrDefault(action => action != null);
        }

        internal void RaiseActionTriggered(InputAction.CallbackContext context)
        {
            ActionTriggered?.Invoke(context);
        }
    }
}
