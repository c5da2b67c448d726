/*
 * Boots the GameManager from its prefab through the example program's start entry and steps the
 * engine loop by hand. The tests check start-up, reuse of the single instance, the delayed-action
 * queue and the options file. Each test decides when frames run, so readiness, queued actions and
 * file writes are observed at known frame counts.
 */
using System.IO;
using System.Linq;
using IXNOREN.SaveLoad;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace IXNOREN.Tests
{
    /// <summary>
    /// The GameManager's jobs: the start-up chain, delayed actions and the options file.
    /// </summary>
    public sealed class CoreTests : EngineTest
    {
        [Fact]
        public void NullSystemStallsTheChainLoggingOnEveryTickAndNeverBecomesReady()
        {
            GameObject prefab = AssetFiles.Load<GameObject>(Example.Program.GameManagerPrefabPath);
            // Removing the AudioManager leaves a null at index 2 of the chain, so initialization
            // stops after InputManager, logged as system 2 of 15.
            Object.DestroyImmediate(prefab.GetComponent<Audio.AudioManager>());
            Example.Program.Start(null);
            EngineLoop.RunFrame();
            bool readyEvent = false;
            // Subscribed after the first frame; the next 60 frames must not raise it.
            GameManager.Instance.GameManagerReadyEvent += () => readyEvent = true;

            EngineLoop.RunFrames(60);

            Assert.False(GameManager.Instance.Ready);
            Assert.False(readyEvent);
            Assert.Contains("Info: ... Initialized core system InputManager. (2 / 15)", Log.Messages);
            Assert.DoesNotContain(Log.Messages, m => m.Contains("Initializing core system BuildManager"));
            // The error repeats on each tick rather than once, more than 10 times in 60 frames.
            Assert.True(Log.Messages.Count(m => m == "Error: System at index 2 in initialization chain is null!") > 10);
        }

        [Fact]
        public void ALaterBootstrapReusesTheReadyGameManagerWithoutRestartingIt()
        {
            GameManager game = StartGame();
            SaveManager saves = game.Saves;

            // A second start while a ready instance already exists.
            Example.Program.Start(null);
            EngineLoop.RunFrames(10);

            Assert.Same(game, GameManager.Instance);
            Assert.Same(saves, game.Saves);
            Assert.True(game.Ready);
        }

        [Fact]
        public void DelayedActionsCountFixedStepsAndWaitForReadiness()
        {
            // One frame equals one fixed step, so a delay of n counts n frames.
            EngineLoop.FrameTime = Time.fixedDeltaTime;
            Example.Program.Start(null);
            EngineLoop.RunFrame();
            GameManager game = GameManager.Instance;
            int early = 0, counted = 0, atOnce = 0, forScene = 0;
            // Enqueued before the manager is ready, so it runs only on the first frame after
            // readiness.
            game.DelayedActions.Enqueue(() => early++, 1);

            RunFramesUntil(() => game.Ready);
            Assert.Equal(0, early);
            EngineLoop.RunFrame();
            Assert.Equal(1, early);

            game.DelayedActions.Enqueue(() => counted++, 3);
            // A delay of 0 runs inside Enqueue itself; the check below comes before any frame
            // runs.
            game.DelayedActions.Enqueue(() => atOnce++, 0);
            // Tied to SceneReady; with no scene loaded it is still pending after 10 frames.
            game.DelayedActions.Enqueue(() => forScene++, 1, DelayedActionQueue.DelayedActionEvent.SceneReady);
            Assert.Equal(1, atOnce);
            EngineLoop.RunFrames(2);
            Assert.Equal(0, counted);
            EngineLoop.RunFrame();
            Assert.Equal(1, counted);
            EngineLoop.RunFrames(10);
            Assert.Equal(0, forScene);

            // Actions for the GUI wait until the HUD has started.
            int forHud = 0;
            game.DelayedActions.Enqueue(() => forHud++, 1, DelayedActionQueue.DelayedActionEvent.GuiReady);
            EngineLoop.RunFrames(10);
            Assert.Equal(0, forHud);
            // Creating a HudController releases the GuiReady action within 2 frames.
            new GameObject("Hud", typeof(IXNOREN.UI.HudController));
            EngineLoop.RunFrames(2);
            Assert.Equal(1, forHud);
        }

        [Fact]
        public void OptionsFileIsReadAtStartAndWrittenBackWhole()
        {
            Directory.CreateDirectory(SaveFileNames.PersistentDataPath);
            string path = Path.Combine(SaveFileNames.PersistentDataPath, "Options.json");
            // The file gives only MasterVolume. MusicVolume must take its default of 0.7, and the
            // rewritten file holds every section, Graphics included.
            File.WriteAllText(path, "{ \"Audio\": { \"MasterVolume\": 0.25 } }");
            try
            {
                StartGame();

                Assert.Equal(0.25f, GameOptions.Audio.MasterVolume);
                Assert.Equal(0.7f, GameOptions.Audio.MusicVolume);
                JObject written = JObject.Parse(File.ReadAllText(path));
                Assert.NotNull(written["Graphics"]);
                Assert.Equal(0.25f, (float)written["Audio"]["MasterVolume"]);
            }
            finally
            {
                // Resets the static audio options and deletes the file, so other tests start from
                // the defaults.
                GameOptions.Audio.CopyFrom(new AudioOptions());
                File.Delete(path);
            }
        }
    }
}
