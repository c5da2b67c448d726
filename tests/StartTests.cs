/*
 * Starts the game through its bootstrap and checks that the manager reaches Ready after fifteen
 * core systems have initialized. A bootstrap without a GameManager prefab must report this on the
 * console error stream and create no manager.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace IXNOREN.Tests
{
    /// <summary>
    /// The bootstrap starting the GameManager, and refusing to start without its prefab.
    /// </summary>
    public sealed class StartTests : EngineTest
    {
        [Fact]
        public void BootstrapStartsTheGameManagerAndItBecomesReadyWithAllSystems()
        {
            GameManager manager = StartGame();

            Assert.True(manager.Ready);
            // Each core system logs one initializing line, and DatabaseManager is the fifteenth
            // and last.
            Assert.Equal(15, Log.Messages.Count(m => m.StartsWith("Info: Initializing core system ")));
            Assert.Contains(Log.Messages, m => m.Contains("... Initialized core system DatabaseManager. (15 / 15)"));
        }

        [Fact]
        public void MissingGameManagerPrefabLogsItsErrorAndStartsNothing()
        {
            var output = new StringWriter();
            TextWriter console = Console.Error;
            // The missing-prefab message goes to the console error stream rather than the test
            // log, so that stream is captured here. The finally block restores it even if a frame
            // throws.
            Console.SetError(output);
            try
            {
                new GameObject("Bootstrap", typeof(Game.MainMenuGameBootstrap));
                EngineLoop.RunFrames(10);
            }
            finally
            {
                Console.SetError(console);
            }

            Assert.Contains("No GameManager prefab was provided to the bootstrap!", output.ToString());
            Assert.Null(GameManager.Instance);
            Assert.Null(UnityEngine.Object.FindObjectOfType<GameManager>());
        }
    }
}
