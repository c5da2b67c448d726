using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using IXNOREN.Database;
using IXNOREN.Entities;
using IXNOREN.UI;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.InputSystem;
using Xunit;
using static IXNOREN.Tests.GameContent;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IXNOREN.Tests
{
    /// <summary>
    /// Base of the tests that run the game: each starts from an empty engine, the Addressables
    /// catalog holding the shipped content alone and an empty data folder, and collects the game's
    /// log. Starts the game as the start does, or play in a scene made as the scene loader makes it,
    /// and drives it with the start's typed commands.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        protected const string SceneId = "TestScene";

        /// <summary>
        /// The game reads its data folder once per process, so the whole run shares one folder,
        /// emptied before each test.
        /// </summary>
        protected static readonly string DataPath = Path.Combine(Path.GetTempPath(), "ixnoren-tests-" + Guid.NewGuid().ToString("N"));

        protected readonly GameLog Log = new GameLog();

        /// <summary>
        /// The GameManager the last StartGame made ready.
        /// </summary>
        protected GameManager Game { get; private set; }

        protected EngineTest()
        {
            Environment.SetEnvironmentVariable("IXNOREN_DATA_PATH", DataPath);
            if (Directory.Exists(DataPath))
            {
                Directory.Delete(DataPath, true);
            }
            EngineLoop.Reset();
            Addressables.Catalog.Clear();
            GameManager.Instance = null;
            ForgetSyncsOfThisRun();
            Logger.AddListener(Log);
        }

        /// <summary>
        /// DatabaseSync syncs a slot once per process; each test stands for a fresh run of the game.
        /// </summary>
        protected static void ForgetSyncsOfThisRun()
        {
            var synced = (List<bool>)typeof(DatabaseSync).GetField("HasSyncedThisRun", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            for (int slot = 0; slot < synced.Count; slot++)
            {
                synced[slot] = false;
            }
        }

        /// <summary>
        /// Starts the game as the start does, on the shipped content (the title screen, or "MainGame"
        /// on a scene id), and runs frames until the GameManager is ready.
        /// </summary>
        protected GameManager StartGame(string sceneId = null)
        {
            Example.Program.Start(sceneId);
            RunFramesUntil(() => GameManager.Instance != null && GameManager.Instance.Ready);
            return Game = GameManager.Instance;
        }

        /// <summary>
        /// Starts the game on a shipped scene as the start does ("-- Meadow") and runs frames until
        /// the scene is loaded and play has begun.
        /// </summary>
        protected GameManager StartPlay(string sceneId = "Meadow")
        {
            GameManager manager = StartGame(sceneId);
            RunFramesUntil(() => manager.Scenes.Main?.Ready == true && manager.Input.CurrentMode == IXNOREN.Input.InputMode.Game);
            return manager;
        }

        /// <summary>
        /// Starts the game, then does what the scene loader does before generation: makes the scene
        /// from its prefab, sets it main, creates and syncs the save database, and lays out a world of
        /// 64 x 64 units in 2 x 2 segments (as WorldGenerator.Rebuild does) with no terrain.
        /// </summary>
        protected Scene StartInScene()
        {
            AddScene(SceneId);
            Scene scene = StartGame().Scenes.GetOrCreateScene(SceneId);
            Game.Scenes.SetMainScene(scene);
            Game.Database.TriggerDatabaseCreation();
            Game.Database.TriggerDatabaseSync();
            EngineLoop.RunFrame();
            scene.World.Rebuild(64, 2, 0f, 100f, null);
            return scene;
        }

        protected Entity Spawn(string id, float x = 0f, float z = 0f)
        {
            Entity entity = Game.Entities.SpawnEntity(id, new Vector3(x, 0f, z), Quaternion.identity, Vector3.one);
            EngineLoop.RunFrame();
            return entity;
        }

        /// <summary>
        /// A command of the start: "press X", "release X", "click Name", "frames N", "show"; each but
        /// "show" runs frames.
        /// </summary>
        protected static void Command(string line) => Example.Program.RunCommand(line);

        protected static InputAction Action(string name) => GameManager.Instance.UnityPlayerInput.actions.FindAction(name);

        protected static void Tap(string action)
        {
            Command("press " + action);
            Command("release " + action);
        }

        /// <summary>
        /// Runs frames until done, for at most 5 minutes. The loader waits on the game's worker threads
        /// (saving, the database), and frames here take far less than a real frame's time, so a
        /// frame that finds them busy gives them a millisecond.
        /// </summary>
        protected static void RunFramesUntil(Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            while (!done() && clock.Elapsed < TimeSpan.FromMinutes(5))
            {
                EngineLoop.RunFrame();
                if (GameManager.Instance?.Threads?.IsEmpty() == false)
                {
                    Thread.Sleep(1);
                }
            }
        }

        public virtual void Dispose()
        {
            // Lets the game's jobs (the database's among them) finish before the engine goes and the
            // data folder is emptied for the next test.
            Game?.Threads.Sync();
            // Closes what is left open on the GUI singleton, which outlives the engine between tests
            // (a game that quit has destroyed its objects, the screens too, but they are still open).
            if (GameManager.Instance is { Input: { } })
            {
                GuiManager.Instance.Screens.CloseAll();
            }
            Logger.RemoveListener(Log);
            EngineLoop.Reset();
            Addressables.Catalog.Clear();
            StopWorkers(GameManager.Instance?.Threads);
            GameManager.Instance = null;
        }

        /// <summary>
        /// The game never stops its worker threads (a process runs one game); the tests run many, so
        /// each test's workers are cancelled and woken to end.
        /// </summary>
        private static void StopWorkers(Utils.ThreadPool threads)
        {
            if (threads == null)
            {
                return;
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
            ((CancellationTokenSource)typeof(Utils.ThreadPool).GetField("Cancellation", flags).GetValue(threads)).Cancel();
            foreach (Utils.ThreadWorker worker in (Utils.ThreadWorker[])typeof(Utils.ThreadPool).GetField("Workers", flags).GetValue(threads) ?? new Utils.ThreadWorker[0])
            {
                lock (worker.MonitorLock)
                {
                    Monitor.PulseAll(worker.MonitorLock);
                }
            }
        }
    }
}
