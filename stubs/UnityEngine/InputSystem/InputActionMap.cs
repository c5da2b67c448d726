// Stand-in for the Input System's InputActionMap: a named group of actions, enabled and disabled
// together.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// A named list of actions. Enable and Disable act on each action. Names are looked up
    /// ignoring case.
    /// </summary>
    public sealed class InputActionMap
    {
        internal readonly List<InputAction> Actions = new List<InputAction>();

        internal InputActionMap(string name)
        {
            this.name = name;
        }

        public string name { get; }

        public InputActionAsset asset { get; internal set; }

        public InputAction FindAction(string actionNameOrId)
        {
            return Actions.FirstOrDefault(a => string.Equals(a.name, actionNameOrId, StringComparison.OrdinalIgnoreCase));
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
    }
}
