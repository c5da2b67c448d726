using IXNOREN.SaveLoad;
using IXNOREN.UI;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.InputSystem;

namespace IXNOREN.Tests
{
    /// <summary>
    /// Base of the GameManager, input, GUI and save tests: drives the game as the start does (typed
    /// press, release and click commands), makes screens and buttons as the GUI prefabs hold them,
    /// and starts play in a scene made main as the scene loader does it. Closes what is left open
    /// on the GUI singleton, which outlives the engine between tests.
    /// </summary>
    public abstract class CoreGameTest : EngineTest
    {
        protected const string SceneId = "CoreScene";

        /// <summary>
        /// A command of the start: "press X", "release X", "click Name", "frames N"; each runs a frame.
        /// </summary>
        protected static void Command(string line) => Example.Program.RunCommand(line);

        protected static InputAction Action(string name) => GameManager.Instance.UnityPlayerInput.actions.FindAction(name);

        protected static void Tap(string action)
        {
            Command("press " + action);
            Command("release " + action);
        }

        /// <summary>
        /// A screen as a GUI prefab holds it: hidden until opened, registered when constructed.
        /// </summary>
        protected static T AddScreen<T>() where T : GuiScreenBehaviour
        {
            var screen = new GameObject(typeof(T).Name);
            screen.SetActive(false);
            return screen.AddComponent<T>();
        }

        protected static T AddButton<T>(string name) where T : ButtonController
        {
            var go = new GameObject(name);
            var button = go.AddComponent<T>();
            button.Text = go.AddComponent<TextMeshProUGUI>();
            return button;
        }

        /// <summary>
        /// Starts the game, wipes slot 0 as a new game does, makes the scene main as the scene
        /// loader does, lays out a 64 x 64 world in 2 x 2 segments and writes the world generation
        /// save that every later save builds on.
        /// </summary>
        protected GameManager StartInScene()
        {
            GameObject prefab = EngineLoop.CreatePrefab(SceneId);
            prefab.AddComponent<Scene>().Id = SceneId;
            Addressables.Catalog.Add("Scenes/" + SceneId, prefab, "Scene");

            GameManager game = StartGame();
            game.Saves.DeleteSave(0);
            Scene scene = game.Scenes.GetOrCreateScene(SceneId);
            game.Scenes.SetMainScene(scene);
            game.Database.TriggerDatabaseCreation();
            game.Database.TriggerDatabaseSync();
            EngineLoop.RunFrame();
            scene.World.Rebuild(64, 2, 0f, 100f, null);
            game.Saves.SaveGame(SaveAction.WorldGeneration);
            return game;
        }

        public override void Dispose()
        {
            if (EngineLoop.IsRunning && GameManager.Instance != null && GameManager.Instance.Input != null)
            {
                GuiManager.Instance.Screens.CloseAll();
            }
            base.Dispose();
        }
    }
}
