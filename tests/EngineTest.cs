using System;
using System.IO;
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
        /// Starts the game as the start does and runs frames until the GameManager is ready.
        /// </summary>
        protected GameManager StartGame(string sceneId = null, int maxFrames = 600)
        {
            Example.Program.StartBootstrap(Example.Program.BuildGameManagerPrefab(), sceneId);
            RunFramesUntil(() => GameManager.Instance != null && GameManager.Instance.Ready, maxFrames);
            return GameManager.Instance;
        }

        protected static void RunFramesUntil(Func<bool> done, int maxFrames)
        {
            for (int i = 0; i < maxFrames && !done(); i++)
            {
                EngineLoop.RunFrame();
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
