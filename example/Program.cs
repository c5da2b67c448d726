// The start: does what the Unity player does for the game and no more. It loads the first Unity
// scene and, when a scene has loaded, builds the few objects that scene holds (Unity scenes are not
// written as files; everything else is content, read from the data files). The game's own Awake,
// Start, FixedUpdate and Update run through the stand-in's frame loop; typed commands stand in for
// keyboard and mouse.
//
//   dotnet run --project example              loads "TitleScreen" (MainMenuGameBootstrap)
//   dotnet run --project example -- <scene>   loads "MainGame" on that scene id, wiping slot 0
//
// Commands: press <action> | release <action> | set <action> <x> [<y>] | click <object> |
//           point [<object>] | drag <from> <to> | slide <object> <value> | choose <object> <index> |
//           frames <n> | show [<object>] | quit
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using IXNOREN;
using IXNOREN.Game;
using IXNOREN.Input;
using IXNOREN.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnitySceneManager = UnityEngine.SceneManagement.SceneManager;

namespace Example
{
    public static class Program
    {
        private const int MaxStartFrames = 3600;
        public const string TitleScreen = "TitleScreen";
        public const string MainGame = "MainGame";

        /// <summary>
        /// The game scene that "MainGame" starts when the title loads it.
        /// </summary>
        public const string DefaultGameScene = "Meadow";

        public const string GameManagerPrefabPath = "Prefabs/GameManager.prefab";
        public const string GameGuiPrefabPath = "Gui/GameGui.prefab";
        public const string TitleScreenGuiPrefabPath = "Gui/TitleScreenGui.prefab";

        private static GameObject GameManagerPrefab;
        private static string GameScene = DefaultGameScene;
        private static bool ClearSaveSlot;

        public static int Main(string[] args)
        {
            Start(args.Length > 0 ? args[0] : null);

            for (int i = 0; i < MaxStartFrames && EngineLoop.IsRunning && !(GameManager.Instance?.Ready ?? false); i++)
            {
                RunFrames(1);
            }
            Console.WriteLine(GameManager.Instance != null && GameManager.Instance.Ready
                ? "GameManager is ready."
                : "GameManager did not become ready.");

            Console.WriteLine("Commands: press <action> | release <action> | set <action> <x> [<y>] | click <object> | point [<object>] | drag <from> <to> | slide <object> <value> | choose <object> <index> | frames <n> | show [<object>] | quit");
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
        /// Loads the first scene at the next frame: "TitleScreen", or with a scene id "MainGame" on that
        /// scene, wiping save slot 0 as TestGameBootstrap does. The GameManager prefab is the content's.
        /// </summary>
        public static void Start(string sceneId)
        {
            GameManagerPrefab = AssetFiles.Load<GameObject>(GameManagerPrefabPath);
            InputSystem.AddDevice<Mouse>();
            UnitySceneManager.sceneLoaded -= OnSceneLoaded;
            UnitySceneManager.sceneLoaded += OnSceneLoaded;
            GameScene = sceneId ?? DefaultGameScene;
            ClearSaveSlot = sceneId != null;
            UnitySceneManager.LoadScene(sceneId == null ? TitleScreen : MainGame);
        }

        /// <summary>
        /// Builds the objects of the Unity scene that loaded: the event system, the bootstrap with the
        /// GameManager prefab, and in "MainGame" the A* object and an instance of the game GUI, in
        /// "TitleScreen" an instance of the title GUI.
        /// </summary>
        private static void OnSceneLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
        {
            new GameObject("EventSystem", typeof(EventSystem));
            var bootstrapObject = new GameObject("Bootstrap");
            bootstrapObject.SetActive(false);
            GameBootstrapBase bootstrap;
            if (scene.name == MainGame)
            {
                new GameObject("AstarPath", typeof(AstarPath));
                var testBootstrap = bootstrapObject.AddComponent<TestGameBootstrap>();
                testBootstrap.StartScene = GameScene;
                testBootstrap.ClearSaveSlot = ClearSaveSlot;
                bootstrap = testBootstrap;
            }
            else
            {
                bootstrap = bootstrapObject.AddComponent<MainMenuGameBootstrap>();
            }
            bootstrap.GameManagerPrefab = GameManagerPrefab;
            bootstrapObject.SetActive(true);
            if (scene.name == MainGame)
            {
                UnityEngine.Object.Instantiate(AssetFiles.Load<GameObject>(GameGuiPrefabPath)).name = "GameGui";
            }
            else
            {
                UnityEngine.Object.Instantiate(AssetFiles.Load<GameObject>(TitleScreenGuiPrefabPath)).name = "TitleScreenGui";
            }
            // Later loads come from the game (the title's buttons): they keep the save.
            GameScene = DefaultGameScene;
            ClearSaveSlot = false;
        }

        /// <summary>
        /// Runs one typed command; an exception in its handler is logged, as Unity's event system logs
        /// one, and the start goes on.
        /// </summary>
        public static void RunCommand(string line)
        {
            try
            {
                RunCommandUnguarded(line);
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
        }

        private static void RunCommandUnguarded(string line)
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
                case "point":
                    Point(argument);
                    break;
                case "drag":
                    string[] ends = Regex.Matches(argument, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToArray();
                    if (ends.Length != 2)
                    {
                        Console.WriteLine("drag takes two objects: drag <from> <to> (quote a name with spaces).");
                        return;
                    }
                    if (Point(ends[0]))
                    {
                        RunCommand("press " + PlayerInputActionMap.Click);
                        Point(ends[1]);
                        RunCommand("release " + PlayerInputActionMap.Click);
                    }
                    break;
                case "slide":
                case "choose":
                    // A person drags the slider's handle or picks the dropdown's entry: the control's
                    // value changes and raises onValueChanged.
                    int space = Math.Max(argument.LastIndexOf(' '), 0);
                    GameObject control = GameObject.Find(argument.Substring(0, space));
                    var slider = control?.GetComponent<UnityEngine.UI.Slider>();
                    var dropdown = control?.GetComponent<TMP_Dropdown>();
                    if (command == "slide" ? slider == null : dropdown == null)
                    {
                        Console.WriteLine($"No active {(command == "slide" ? "slider" : "dropdown")} named '{argument.Substring(0, space)}'.");
                        return;
                    }
                    string number = argument.Substring(space + 1);
                    if (command == "slide")
                    {
                        slider.value = float.Parse(number, CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        dropdown.value = int.Parse(number, CultureInfo.InvariantCulture);
                    }
                    EngineLoop.RunFrame();
                    break;
                case "frames":
                    RunFrames(int.TryParse(argument, out int count) ? count : 1);
                    break;
                case "show":
                    Console.WriteLine(argument.Length == 0 ? ShowScreen() : ShowObject(argument));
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

        /// <summary>
        /// Points at an active object (by name or path; nothing when none is given): the UI raycast
        /// finds it, the mouse moves to its position and the Point action gets that position.
        /// </summary>
        private static bool Point(string name)
        {
            GameObject target = name.Length == 0 ? null : GameObject.Find(name);
            if (name.Length > 0 && target == null)
            {
                Console.WriteLine($"No active object named '{name}'.");
                return false;
            }
            var position = target != null ? (Vector2)target.transform.position : new Vector2(-1f, -1f);
            EventSystem.PointedObject = target;
            Mouse.current?.position.SetValue(position);
            GameManager.Instance?.UnityPlayerInput?.actions?.FindAction(PlayerInputActionMap.Point)?.SetValue(position);
            EngineLoop.RunFrame();
            return true;
        }

        /// <summary>
        /// Runs frames, which take far less than a real frame's time here: a frame that finds the
        /// game's worker threads (saving, the database) busy gives them a millisecond.
        /// </summary>
        public static void RunFrames(int count)
        {
            for (int i = 0; i < count && EngineLoop.IsRunning; ++i)
            {
                EngineLoop.RunFrame();
                if (GameManager.Instance?.Threads?.IsEmpty() == false)
                {
                    Thread.Sleep(1);
                }
            }
        }

        /// <summary>
        /// What the screen shows: the Unity scene, the input mode, paused or not, the open screens top
        /// first, then the visible slots of the icon grids (what each holds: an item and its count, a
        /// buildable, a build set, a terraform mode) and texts of the active objects.
        /// </summary>
        public static string ShowScreen()
        {
            GameManager game = GameManager.Instance;
            IGuiScreen top = GuiManager.Instance.Screens.TopScreen;
            IEnumerable<string> screens = AllObjects().Where(o => o.activeInHierarchy)
                .SelectMany(o => o.GetComponents<GuiScreenBehaviour>())
                .OrderBy(screen => screen == (object)top ? 0 : 1)
                .Select(screen => screen.Id);
            var lines = new List<string>
            {
                $"scene {UnitySceneManager.GetActiveScene().name} | mode {(game != null && game.Input != null ? game.Input.CurrentMode.ToString() : "-")} | paused {game != null && game.Paused} | screens {string.Join(", ", screens)}"
            };
            foreach (GameObject gameObject in AllObjects().Where(o => o.activeInHierarchy))
            {
                foreach (GuiIconButton slot in gameObject.GetComponents<GuiIconButton>())
                {
                    IGuiResource resource = slot.GuiView?.Resource;
                    string count = resource is ItemGuiResource item ? $" x{item.Item?.Count}" : "";
                    string title = resource is TerraformGuiResource terraform ? $"{terraform.TerraformMode}" : resource?.TooltipTitle ?? resource?.GetResourceId();
                    lines.Add($"  [slot] {gameObject.name}: {title ?? "empty"}{count}");
                }
                foreach (Component text in gameObject.GetComponents<Component>())
                {
                    string value = text is TMP_Text tmp ? tmp.text : text is UnityEngine.UI.Text ui ? ui.text : null;
                    value = Regex.Replace(value ?? "", "<[^>]*>", "").Replace("\n", " / ").Trim();
                    if (value.Length > 0)
                    {
                        lines.Add($"  {PathOf(gameObject)}: {value}");
                    }
                }
            }
            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>
        /// The objects of that name or path among all of the scene's, active or not (each of them when
        /// several share the name): its active state, world position and each component's serialized
        /// fields and public auto-properties.
        /// </summary>
        public static string ShowObject(string name)
        {
            List<GameObject> found = AllObjects().Where(o => o.name == name || PathOf(o) == name).ToList();
            if (found.Count == 0)
            {
                return $"No object named '{name}'.";
            }
            var lines = new List<string>();
            foreach (GameObject gameObject in found)
            {
                lines.Add($"{PathOf(gameObject)} | active {gameObject.activeSelf} (in hierarchy {gameObject.activeInHierarchy}) | position {gameObject.transform.position}");
                foreach (Component component in gameObject.GetComponents<Component>())
                {
                    bool enabled = !(component is Behaviour behaviour) || behaviour.enabled;
                    lines.Add($"  {component.GetType().Name}{(enabled ? "" : " (disabled)")}");
                    foreach ((string field, object value) in Fields(component))
                    {
                        lines.Add($"    {field} = {Format(value, 0)}");
                    }
                }
            }
            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>
        /// Every object of the scene, depth first from each root, parents before children.
        /// </summary>
        private static IEnumerable<GameObject> AllObjects()
        {
            IEnumerable<GameObject> Below(Transform transform)
            {
                yield return transform.gameObject;
                foreach (Transform child in transform)
                {
                    foreach (GameObject gameObject in Below(child))
                    {
                        yield return gameObject;
                    }
                }
            }
            return UnitySceneManager.GetActiveScene().GetRootGameObjects().SelectMany(root => Below(root.transform)).ToList();
        }

        private static string PathOf(GameObject gameObject)
        {
            Transform parent = gameObject.transform.parent;
            return parent == null ? gameObject.name : PathOf(parent.gameObject) + "/" + gameObject.name;
        }

        /// <summary>
        /// The fields a component serializes (the game's: public, [SerializeField] and [OdinSerialize]
        /// ones, with the values of its public auto-properties; the stand-ins': their public
        /// properties).
        /// </summary>
        private static IEnumerable<(string, object)> Fields(object target)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            Type type = target.GetType();
            if (type.Assembly == typeof(UnityEngine.Object).Assembly)
            {
                foreach (PropertyInfo property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public)
                    .Where(p => p.DeclaringType != typeof(Component) && p.DeclaringType != typeof(UnityEngine.Object) && p.GetIndexParameters().Length == 0))
                {
                    object value;
                    try
                    {
                        value = property.GetValue(target);
                    }
                    catch (TargetInvocationException)
                    {
                        continue;
                    }
                    yield return (property.Name, value);
                }
                yield break;
            }
            for (Type current = type; current != null && current.Assembly != typeof(UnityEngine.Object).Assembly && current != typeof(object); current = current.BaseType)
            {
                foreach (FieldInfo field in current.GetFields(flags))
                {
                    string name = field.Name.StartsWith("<") ? field.Name.Substring(1, field.Name.IndexOf('>') - 1) : field.Name;
                    PropertyInfo property = field.Name.StartsWith("<") ? current.GetProperty(name, flags) : null;
                    IEnumerable<string> attributes = field.CustomAttributes.Concat(property?.CustomAttributes ?? Enumerable.Empty<CustomAttributeData>()).Select(a => a.AttributeType.Name);
                    bool odin = attributes.Contains("OdinSerializeAttribute");
                    bool unity = field.IsPublic || attributes.Contains(nameof(SerializeField));
                    bool state = property?.GetMethod?.IsPublic == true;
                    if (!field.IsLiteral && !typeof(Delegate).IsAssignableFrom(field.FieldType) && (odin || state || (unity && !field.IsInitOnly && !field.IsNotSerialized)))
                    {
                        yield return (name, field.GetValue(target));
                    }
                }
            }
        }

        private static string Format(object value, int depth)
        {
            switch (value)
            {
                case null:
                    return "null";
                case UnityEngine.Object obj:
                    return obj == null ? "null (destroyed)" : $"{obj.name} ({obj.GetType().Name})";
                case string text:
                    return "\"" + text + "\"";
                case float number:
                    return number.ToString("0.###", CultureInfo.InvariantCulture);
                case IDictionary dictionary:
                    return "{" + string.Join(", ", dictionary.Keys.Cast<object>().Take(20).Select(key => $"{Format(key, depth + 1)}: {Format(dictionary[key], depth + 1)}")) + "}";
                case IEnumerable items:
                    return "[" + string.Join(", ", items.Cast<object>().Take(20).Select(item => Format(item, depth + 1))) + "]";
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || type.Assembly == typeof(UnityEngine.Object).Assembly || type.Assembly == typeof(object).Assembly || depth > 1)
            {
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            return "{" + string.Join(", ", Fields(value).Select(field => $"{field.Item1}: {Format(field.Item2, depth + 1)}")) + "}";
        }
    }
}
