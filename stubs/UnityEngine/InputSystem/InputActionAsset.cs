// Stand-in for the Input System's InputActionAsset: the action maps of a player's input, read from
// an .inputactions file's JSON, with lookups of maps and actions by name.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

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

        /// <summary>
        /// An asset from the JSON of an .inputactions file: its maps, each with its actions' names and
        /// types (bindings and control schemes are not read: no device drives the actions here).
        /// </summary>
        public static InputActionAsset FromJson(string json)
        {
            var asset = CreateInstance<InputActionAsset>();
            JObject data = JObject.Parse(json);
            asset.name = (string)data["name"] ?? string.Empty;
            foreach (JToken mapData in data["maps"] ?? new JArray())
            {
                InputActionMap map = asset.AddActionMap((string)mapData["name"]);
                foreach (JToken actionData in mapData["actions"] ?? new JArray())
                {
                    map.AddAction((string)actionData["name"], Enum.Parse<InputActionType>((string)actionData["type"] ?? nameof(InputActionType.Value)));
                }
            }
            return asset;
        }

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
