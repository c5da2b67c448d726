// The start: does what the Unity player does for the game and no more. It builds the objects that
// the start-up scene and the GameManager prefab hold, activates the bootstrap so that the game's own
// Awake, Start, FixedUpdate and Update run through the stand-in's frame loop, then reads typed
// commands in place of keyboard and mouse.
//
//   dotnet run --project example              starts MainMenuGameBootstrap
//   dotnet run --project example -- <scene>   starts TestGameBootstrap on that scene id
//
// Commands: press <action> | release <action> | set <action> <x> [<y>] | click <object name> |
//           frames <n> | quit
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using IXNOREN;
using IXNOREN.Game;
using IXNOREN.Input;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

namespace Example
{
    public static class Program
    {
        private const int MaxStartFrames = 3600;

        public static int Main(string[] args)
        {
            StartBootstrap(BuildGameManagerPrefab(), args.Length > 0 ? args[0] : null);

            for (int i = 0; i < MaxStartFrames && EngineLoop.IsRunning && !(GameManager.Instance?.Ready ?? false); i++)
            {
                EngineLoop.RunFrame();
            }
            Console.WriteLine(GameManager.Instance != null && GameManager.Instance.Ready
                ? "GameManager is ready."
                : "GameManager did not become ready.");

            Console.WriteLine("Commands: press <action> | release <action> | set <action> <x> [<y>] | click <object name> | frames <n> | quit");
            string line;
            while (EngineLoop.IsRunning && (line = Console.ReadLine()) != null)
            {
                RunCommand(line.Trim());
            }

            // The end of the input closes the window.
            if (EngineLoop.IsRunning)
            {
                RunCommand("quit");
            }
            return 0;
        }

        /// <summary>
        /// The scene: the event system and the bootstrap, with its fields set as the scene would. With a
        /// scene id, TestGameBootstrap starts play in that scene; without, MainMenuGameBootstrap.
        /// </summary>
        public static GameBootstrapBase StartBootstrap(GameObject prefab, string sceneId)
        {
            new GameObject("EventSystem", typeof(EventSystem));
            new GameObject("AstarPath", typeof(AstarPath));
            var bootstrapObject = new GameObject("Bootstrap");
            bootstrapObject.SetActive(false);
            GameBootstrapBase bootstrap;
            if (sceneId != null)
            {
                var testBootstrap = bootstrapObject.AddComponent<TestGameBootstrap>();
                testBootstrap.StartScene = sceneId;
                bootstrap = testBootstrap;
            }
            else
            {
                bootstrap = bootstrapObject.AddComponent<MainMenuGameBootstrap>();
            }
            bootstrap.GameManagerPrefab = prefab;
            bootstrapObject.SetActive(true);
            return bootstrap;
        }

        /// <summary>
        /// The GameManager prefab: the GameManager (it adds the managers it requires), the managers it
        /// looks up in its children, and the PlayerInput holding the game's input actions.
        /// </summary>
        public static GameObject BuildGameManagerPrefab()
        {
            GameObject prefab = EngineLoop.CreatePrefab("GameManager");

            var playerInput = prefab.AddComponent<PlayerInput>();
            playerInput.defaultActionMap = PlayerInputActionMap.Name;
            playerInput.actions = BuildInputActions();

            prefab.AddComponent<GameManager>();
            prefab.AddComponent<IXNOREN.Audio.AudioManager>();
            prefab.AddComponent<IXNOREN.World.Terraform.TerraformManager>();
            prefab.AddComponent<IXNOREN.Combat.CombatManager>();
            prefab.AddComponent<IXNOREN.World.WeatherProfileManager>();
            prefab.AddComponent<IXNOREN.General.Rendering.EffectPrefabLookup>();

            InputSystem.AddDevice<Mouse>();
            return prefab;
        }

        /// <summary>
        /// The input asset: one action map with an action for each name in PlayerInputActionMap.
        /// </summary>
        private static InputActionAsset BuildInputActions()
        {
            var asset = ScriptableObject.CreateInstance<InputActionAsset>();
            InputActionMap map = asset.AddActionMap(PlayerInputActionMap.Name);
            string[] valueActions = { PlayerInputActionMap.Move, PlayerInputActionMap.Point, PlayerInputActionMap.Look, PlayerInputActionMap.LookGamepad, PlayerInputActionMap.Scroll };

            foreach (FieldInfo field in typeof(PlayerInputActionMap).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (field.Name == nameof(PlayerInputActionMap.Name))
                {
                    continue;
                }
                var actionName = (string)field.GetValue(null);
                map.AddAction(actionName, valueActions.Contains(actionName) ? InputActionType.Value : InputActionType.Button);
            }
            return asset;
        }

        public static void RunCommand(string line)
        {
            string[] parts = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return;
            }
            string command = parts[0].ToLowerInvariant();
            string argument = parts.Length > 1 ? parts[1].Trim() : "";

            switch (command)
            {
                case "press":
                case "release":
                case "set":
                    string[] words = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    InputAction action = words.Length == 0 ? null : GameManager.Instance?.UnityPlayerInput?.actions?.FindAction(words[0]);
                    if (action == null)
                    {
                        Console.WriteLine($"No input action named '{argument}'.");
                        return;
                    }
                    if (command == "press")
                    {
                        action.Press();
                    }
                    else if (command == "release")
                    {
                        action.Release();
                    }
                    else
                    {
                        float[] values = words.Skip(1).Select(word => float.Parse(word, CultureInfo.InvariantCulture)).ToArray();
                        if (values.Length == 2)
                        {
                            action.SetValue(new Vector2(values[0], values[1]));
                        }
                        else
                        {
                            action.SetValue(values.FirstOrDefault());
                        }
                    }
                    EngineLoop.RunFrame();
                    break;
                case "click":
                    GameObject target = GameObject.Find(argument);
                    if (target == null)
                    {
                        Console.WriteLine($"No active object named '{argument}'.");
                        return;
                    }
                    var eventData = new PointerEventData(EventSystem.current);
                    foreach (IPointerClickHandler handler in target.GetComponents<IPointerClickHandler>())
                    {
                        handler.OnPointerClick(eventData);
                    }
                    EngineLoop.RunFrame();
                    break;
                case "frames":
                    EngineLoop.RunFrames(int.TryParse(argument, out int count) ? count : 1);
                    break;
                case "quit":
                    Application.Quit();
                    EngineLoop.RunFrame();
                    break;
                default:
                    Console.WriteLine($"Unknown command '{parts[0]}'.");
                    break;
            }
        }
    }
}
