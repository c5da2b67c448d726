// Stand-in for the Input System's InputActionSetupExtensions: building an asset in code with
// AddActionMap and AddAction, as the host does in place of an .inputactions file.
using System;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// Adds maps to an asset and actions to a map. Names must be non-empty and unique within
    /// their owner; a map must be disabled while actions are added to it.
    /// </summary>
    public static class InputActionSetupExtensions
    {
        public static InputActionMap AddActionMap(this InputActionAsset asset, string name)
        {
            if (asset == null)
            {
                throw new ArgumentNullException(nameof(asset));
            }
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException(nameof(name));
            }
            if (asset.FindActionMap(name) != null)
            {
                throw new InvalidOperationException($"An action map called '{name}' already exists in the asset");
            }

            var map = new InputActionMap(name) { asset = asset };
            asset.Maps.Add(map);
            return map;
        }

        /// <summary>
        /// Appends a new action; a non-null binding adds one binding with that control path.
        /// </summary>
        public static InputAction AddAction(this InputActionMap map, string name, InputActionType type = InputActionType.Value, string binding = null, string interactions = null, string processors = null, string groups = null, string expectedControlLayout = null)
        {
            if (map == null)
            {
                throw new ArgumentNullException(nameof(map));
            }
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("Action must have name", nameof(name));
            }
            if (map.enabled)
            {
                throw new InvalidOperationException($"Cannot add action '{name}' to map '{map.name}' while the map is enabled");
            }
            if (map.FindAction(name) != null)
            {
                throw new InvalidOperationException($"Cannot add action with duplicate name '{name}' to set '{map.name}'");
            }

            var action = new InputAction(name, type, binding) { actionMap = map };
            map.Actions.Add(action);
            return action;
        }
    }
}
