using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using IXNOREN;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IXNOREN.Tests
{
    /// <summary>
    /// Base of the tests that run the game: each starts from an empty engine, an empty Addressables
    /// catalog and an empty data folder, and collects the game's log.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        /// <summary>
        /// The game reads its data folder once per process, so the whole run shares one folder,
        /// emptied before each test.
        /// </summary>
        protected static readonly string DataPath = Path.Combine(Path.GetTempPath(), "ixnoren-tests-" + Guid.NewGuid().ToString("N"));

        protected readonly GameLog Log = new GameLog();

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
            Logger.AddListener(Log);
        }

        /// <summary>
        /// Starts the game as the start does (with the start's GameManager prefab unless given one)
        /// and runs frames until the GameManager is ready.
        /// </summary>
        protected GameManager StartGame(string sceneId = null, GameObject gameManagerPrefab = null)
        {
            Example.Program.StartBootstrap(gameManagerPrefab ?? Example.Program.BuildGameManagerPrefab(), sceneId);
            RunFramesUntil(() => GameManager.Instance != null && GameManager.Instance.Ready);
            return GameManager.Instance;
        }

        /// <summary>
        /// Runs frames until done, for at most 20 s. The loader waits on the game's worker threads
        /// (saving, the database), and frames here take far less than a real frame's time, so a
        /// frame that finds them busy gives them a millisecond.
        /// </summary>
        protected static void RunFramesUntil(Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            while (!done() && clock.Elapsed < TimeSpan.FromSeconds(20))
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
            Logger.RemoveListener(Log);
            EngineLoop.Reset();
            Addressables.Catalog.Clear();
            GameManager.Instance = null;
        }
    }
}
