using System;
using System.IO;
using IXNOREN;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IXNOREN.Tests
{
    /// <summary>
    /// Base of the tests that run the game: each starts from an empty engine, with the game's data
    /// folder in a fresh temporary folder and its log collected.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        protected readonly GameLog Log = new GameLog();
        protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "ixnoren-tests-" + Guid.NewGuid().ToString("N"));

        protected EngineTest()
        {
            Environment.SetEnvironmentVariable("IXNOREN_DATA_PATH", DataPath);
            EngineLoop.Reset();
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

        public void Dispose()
        {
            Logger.RemoveListener(Log);
            EngineLoop.Reset();
            GameManager.Instance = null;
            try
            {
                Directory.Delete(DataPath, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
