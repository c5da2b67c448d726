// Stand-in for the Input System's InputActionSetupExtensions: building an asset in code with
// AddActionMap and AddAction, as the host does in place of an .inputactions file.
namespace UnityEngine.InputSystem
{
    /// <summary>
    /// Adds maps to an asset and actions to a map.
    /// </summary>
    public static class InputActionSetupExtensions
    {
        public static InputActionMap AddActionMap(this InputActionAsset asset, string name)
        {
            var map = new InputActionMap(name) { asset = asset };
            asset.Maps.Add(map);
            return map;
        }

        public static InputAction AddAction(this InputActionMap map, string name, InputActionType type = InputActionType.Value)
        {
            var action = new InputAction(name, type) { actionMap = map };
            map.Actions.Add(action);
            return action;
        }
    }
}
