/*
 * Exercises the screen manager and the shipped GUI through input actions and text commands. Two
 * test-only screens bound to spare hotkeys check opening, closing, stacking and refocus. The title
 * screen, pause menu and options panels of the shipped game are then clicked through. State
 * reaches the checks through the screen dump, GameObject paths, the save file, the database and
 * Options.json. LoadingTexts steps frames until the main scene is ready and the mode is Game,
 * collecting each distinct load-screen text on the way; tests that load a scene call it before
 * playing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXNOREN.Input;
using IXNOREN.SaveLoad;
using IXNOREN.UI;
using Mono.Data.Sqlite;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;
using static IXNOREN.Tests.GameContent;

namespace IXNOREN.Tests
{
    /// <summary>
    /// Screens opened and closed through their hotkeys and CloseMenu; the title screen, the system
    /// menu and the options panels of the shipped GUI, driven with the start's commands.
    /// </summary>
    public sealed class GuiTests : EngineTest
    {
        /// <summary>
        /// A test screen that counts how often it gains focus, so refocus after the screen above it
        /// closes can be counted. It puts input in Menu mode while open.
        /// </summary>
        private sealed class ToolScreen : GuiScreenBehaviour
        {
            public int Focused;
            public override string Id => "CoreToolScreen";
            public override InputMode InputOverride => InputMode.Menu;
            /// <summary>
            /// Bound to the CopyBuildable action, which the tests use as this screen's hotkey.
            /// </summary>
            public override string Hotkey => PlayerInputActionMap.CopyBuildable;
            public override void OnGainFocus() => Focused++;
        }

        private sealed class MapScreen : GuiScreenBehaviour
        {
            public override string Id => "CoreMapScreen";
            public override InputMode InputOverride => InputMode.Menu;
            /// <summary>
            /// MapScreen uses CancelDrag as its hotkey and keeps the default focus handling.
            /// </summary>
            public override string Hotkey => PlayerInputActionMap.CancelDrag;
        }

        private static ScreenManager Screens => GuiManager.Instance.Screens;

        [Fact]
        public void HotkeyOpensAndClosesItsScreenAndCloseMenuClosesIt()
        {
            GameManager game = StartGame();
            // Menu mode is turned off first, so the hotkey opens the screen from Game mode and
            // closing it returns there.
            game.Input.SetMenuModeActive(false);
            ToolScreen screen = AddScreen<ToolScreen>();

            Command("press CopyBuildable");
            // The screen opens on release, not on press.
            Assert.False(screen.gameObject.activeSelf);
            Command("release CopyBuildable");
            Assert.True(screen.gameObject.activeSelf);
            Assert.Same(screen, Screens.TopScreen);
            Assert.Equal(InputMode.Menu, game.Input.CurrentMode);

            Tap("CopyBuildable");
            Assert.False(screen.gameObject.activeSelf);
            Assert.Null(Screens.TopScreen);
            Assert.Equal(InputMode.Game, game.Input.CurrentMode);

            Tap("CopyBuildable");
            Tap("CloseMenu");
            Assert.False(Screens.IsOpen(screen.Id));
            Assert.False(screen.gameObject.activeSelf);
        }

        [Fact]
        public void HotkeyClosesOnlyTheTopScreenAndClosingRefocusesTheOneBelow()
        {
            GameManager game = StartGame();
            ToolScreen tool = AddScreen<ToolScreen>();
            MapScreen map = AddScreen<MapScreen>();
            Tap("CopyBuildable");
            Tap("CancelDrag");

            // Pressing the tool's hotkey while the map is on top leaves both screens open: a
            // hotkey closes only the top screen.
            Tap("CopyBuildable");
            Assert.True(tool.gameObject.activeSelf);
            Assert.Same(map, Screens.TopScreen);
            Assert.Equal(1, tool.Focused);

            Tap("CloseMenu");
            Assert.False(map.gameObject.activeSelf);
            Assert.Same(tool, Screens.TopScreen);
            // Focused went from 1 at opening to 2 once the map closed.
            Assert.Equal(2, tool.Focused);
            Assert.Equal(InputMode.Menu, game.Input.CurrentMode);
        }

        [Fact]
        public void HotkeysOpenNothingWhenDeadAndPauseOpensOnlyOverNoScreen()
        {
            // The system menu of the shipped game GUI, while the scene loads behind the load screen.
            GameManager game = StartGame("Meadow");
            ToolScreen tool = AddScreen<ToolScreen>();
            var pause = (SystemMenuScreen)Screens.Get("PauseMenu");

            game.Input.SetMenuModeActive(false);
            // While Dead mode is active, a hotkey opens nothing.
            game.Input.SetModeActive(InputMode.Dead, true);
            Tap("CopyBuildable");
            Assert.False(tool.gameObject.activeSelf);
            game.Input.SetModeActive(InputMode.Dead, false);

            Tap("CopyBuildable");
            // Pause with a screen already open does not open the system menu.
            Tap("Pause");
            Assert.False(pause.gameObject.activeSelf);
            Tap("CloseMenu");

            // A pause menu that has not lived a frame yet is not closed.
            Action("Pause").Press();
            Action("Pause").Release();
            Action("CloseMenu").Press();
            Action("CloseMenu").Release();
            Assert.True(Screens.IsOpen("PauseMenu"));
            EngineLoop.RunFrame();
            Tap("CloseMenu");
            Assert.False(Screens.IsOpen("PauseMenu"));
        }

        [Fact]
        public void GameMenuScreenClosesTheOtherScreensAndPausesWhileOpen()
        {
            GameManager game = StartGame();
            ToolScreen tool = AddScreen<ToolScreen>();
            InventoryScreen inventory = AddScreen<InventoryScreen>();
            Tap("CopyBuildable");

            // Opening the inventory closes the tool screen, pauses the game and sets Menu mode;
            // the second tap undoes the pause and the mode.
            Tap("OpenInventory");
            Assert.False(tool.gameObject.activeSelf);
            Assert.Same(inventory, Screens.TopScreen);
            Assert.True(game.Paused);
            Assert.Equal(InputMode.Menu, game.Input.CurrentMode);

            Tap("OpenInventory");
            Assert.False(game.Paused);
            Assert.Equal(InputMode.Game, game.Input.CurrentMode);
        }

        [Fact]
        public void TitleNewGameLoadsMeadowBehindTheLoadScreenAndLoadGameNextRunLoadsTheSaveFromDisk()
        {
            // A leftover Meadow save folder in slot 0, which starting a new game must delete.
            string oldSave = Path.Combine(SaveFileNames.PersistentDataPath, "Saves", "Slot0", "Meadow");
            Directory.CreateDirectory(oldSave);
            GameManager game = StartGame();
            Assert.Contains("TitleScreenGui/TitleNewGame: New Game", Example.Program.ShowScreen());

            Command("click TitleNewGame");
            Assert.False(Directory.Exists(oldSave));
            List<string> stages = LoadingTexts(game);
            Assert.Equal("Starting World Generation ...", stages[0]);
            Assert.Contains(stages, text => text.StartsWith("Generating World ... (Plain) "));
            // The last six load-screen texts, in order.
            Assert.Equal(new[] { "Saving ...", "Reading Database ...", "Populating World ...", "Building Paths ...", "Sync with Worker Threads ...", "Done!" }, stages.TakeLast(6));
            Assert.StartsWith("scene MainGame | mode Game | paused False", Example.Program.ShowScreen());
            Command("set Move 0 1");
            Command("frames 60");
            Command("set Move 0 0");
            // Entities reach the database at most once a second.
            Command("frames 90");
            // The position is noted after the wait, so it matches what the database holds.
            Vector3 saved = game.PlayerData.Player.transform.position;
            game.Quit();
            RunFramesUntil(() => !EngineLoop.IsRunning);

            // The next run of the program.
            EngineLoop.Reset();
            Addressables.Catalog.Clear();
            GameManager.Instance = null;
            ForgetSyncsOfThisRun();
            game = StartGame();
            Command("click TitleLoadGame");
            Assert.Equal(new[] { "Loading Scene from File ...", "Reading Database ..." }, LoadingTexts(game).Take(2));

            Assert.Contains("Info: Loading scene 'Meadow' from disk ...", Log.Messages);
            Vector3 loaded = game.PlayerData.Player.transform.position;
            // Only x and z are compared, within 0.01; height is not checked.
            Assert.Equal(saved.x, loaded.x, 0.01);
            Assert.Equal(saved.z, loaded.z, 0.01);
        }

        [Fact]
        public void PauseOpensTheSystemMenuWhoseButtonsShowOptionsResumeSaveAndQuit()
        {
            GameManager game = StartGame("Meadow");
            LoadingTexts(game);
            var saves = new List<SaveAction>();
            game.Saves.Events.SaveTriggeredEvent += saves.Add;

            Tap("Pause");
            Assert.StartsWith("scene MainGame | mode Menu | paused True | screens PauseMenu", Example.Program.ShowScreen());
            Command("click MenuOptions");
            Assert.NotNull(GameObject.Find("GameGui/SystemMenu/Options/Menu/AudioOptions"));
            Command("click MenuResume");
            Assert.StartsWith("scene MainGame | mode Game | paused False | screens " + Environment.NewLine, Example.Program.ShowScreen());
            // Pause requests within one frame collapse into the last, which here changes nothing.
            game.RequestPause(true);
            game.RequestPause(false);
            Command("frames 1");
            Assert.False(game.Paused);

            Tap("Pause");
            string saveFile = game.Saves.GetSaveFilePath(0);
            // The save file is deleted first, so the checks below prove MenuSave wrote it anew.
            File.Delete(saveFile);
            // The clock is read before the save and compared with the stored clock_elapsed to 3
            // decimal places.
            float clock = game.Scenes.Main.Clock.TotalElapsed;
            Command("click MenuSave");
            Assert.NotNull(GameObject.Find("GameGui/SaveIndicator/Spinner"));
            // Waits until the database command pool is empty and the threads have synced before
            // the file and the rows are read.
            RunFramesUntil(() => game.Database.CommandPool.IsEmpty);
            game.Threads.Sync();
            Assert.Equal(new[] { SaveAction.Runtime }, saves);
            Assert.NotNull(SaveFile.Load(saveFile).GetSceneSection("Meadow"));
            using (var database = new SqliteConnection("Data Source=" + Path.Combine(Path.GetDirectoryName(saveFile), "IXNOREN.db")))
            {
                database.Open();
                using SqliteCommand query = database.CreateCommand();
                query.CommandText = "select clock_elapsed from scene where scene_id = 'meadow'";
                Assert.Equal(clock, (double)query.ExecuteScalar(), 3);
            }

            // Only log lines from quitting onward are scanned.
            int logStart = Log.Messages.Count;
            Command("click MenuQuit");
            RunFramesUntil(() => !EngineLoop.IsRunning);
            // Quitting triggers a second Runtime save.
            Assert.Equal(new[] { SaveAction.Runtime, SaveAction.Runtime }, saves);
            Assert.True(game.Database.CommandPool.IsEmpty);
            string[] unloaded;
            lock (Log.Messages)
            {
                // Each UnloadAll message is cut down to the text after its last dot, minus a
                // trailing ')', which gives the dictionary names in unload order.
                unloaded = Log.Messages.Skip(logStart).Where(m => m.Contains("ResourceMapBase.UnloadAll"))
                    .Select(m => m.Split('.').Last().TrimEnd(')')).ToArray();
            }
            Assert.Equal(new[] { "WeatherProfileDictionary", "TerrainLayerDictionary", "RegionDictionary", "EntityDictionary", "SpawnPoolDictionary",
                "ItemDictionary", "AbilityDictionary", "AudioDictionary", "SceneDictionary" }, unloaded);
        }

        [Fact]
        public void TitleOptionsSlidersAndDropdownsWriteOptionsJsonAndQuitEndsTheGameWithoutSaving()
        {
            var saves = new List<SaveAction>();
            StartGame().Saves.Events.SaveTriggeredEvent += saves.Add;
            try
            {
                Command("click TitleOptions");
                Command("click AudioOptions");
                // A slider value of 57 is stored as 0.57.
                Command("slide MasterVolume 57");
                Assert.Contains("TitleScreenGui/Options/Audio/MasterVolume/Value: 57", Example.Program.ShowScreen());
                Command("click GraphicsOptions");
                // For GrassDensity, index 1 gives Low, while index 0 of StencilResolution is
                // already Low.
                Command("choose GrassDensity 1");
                // No "Off" entry here: the first is Low.
                Command("choose StencilResolution 0");

                JObject options = JObject.Parse(File.ReadAllText(Path.Combine(SaveFileNames.PersistentDataPath, "Options.json")));
                Assert.Equal(0.57f, (float)options["Audio"]["MasterVolume"]);
                Assert.Equal("Low", (string)options["Graphics"]["GrassDensity"]);
                Assert.Equal("Low", (string)options["Graphics"]["StencilResolution"]);

                Command("click TitleQuit");
                // Quitting from the title stops the loop at once and saves nothing.
                Assert.False(EngineLoop.IsRunning);
                Assert.Empty(saves);
            }
            finally
            {
                // Restores the default audio and graphics options for later tests.
                GameOptions.Audio.CopyFrom(new AudioOptions());
                GameOptions.Graphics.CopyFrom(new GraphicsOptions());
            }
        }

        /// <summary>
        /// Runs frames until the scene has loaded and play has begun, and gives each text the load
        /// screen showed, in order.
        /// </summary>
        private static List<string> LoadingTexts(GameManager game)
        {
            var texts = new List<string>();
            RunFramesUntil(() =>
            {
                // Null while the load screen is absent, and then nothing is added.
                string text = GameObject.Find("GameGui/LoadScreen/Holder/LoadingText")?.GetComponent<TMP_Text>().text;
                // Only texts not yet seen are kept, so a text shown over many frames, or shown
                // again later, appears once.
                if (text != null && !texts.Contains(text))
                {
                    texts.Add(text);
                }
                // Stops once the main scene exists and is ready and input is back in Game mode;
                // Main may be null while loading.
                return game.Scenes.Main?.Ready == true && game.Input.CurrentMode == InputMode.Game;
            });
            return texts;
        }
    }
}
