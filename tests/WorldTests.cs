using System.IO;
using IXNOREN.SaveLoad;
using IXNOREN.World;
using UnityEngine;
using Xunit;
using static IXNOREN.Tests.GameContent;

namespace IXNOREN.Tests
{
    /// <summary>
    /// Starting play in a scene: the scene loads through its stages, its world generates and the game
    /// saves it; an unknown scene loads nothing.
    /// </summary>
    public sealed class WorldTests : EngineTest
    {
        [Fact]
        public void StartSceneLoadsGeneratesTheWorldAndSavesIt()
        {
            GameManager manager = StartGame("Meadow", AddWorldScene("Meadow"));
            string loadedId = null;
            LoadStageType stageAtLoad = LoadStageType.NotStarted;
            manager.Scenes.Events.SceneLoadedEvent += (id, isMain) =>
            {
                loadedId = isMain ? id : null;
                stageAtLoad = manager.SceneLoader.CurrentStage;
            };

            RunFramesUntil(() => loadedId != null);

            Assert.Equal("Meadow", loadedId);
            Assert.Equal(LoadStageType.Finished, stageAtLoad);
            Assert.True(manager.Scenes.Main.Ready);
            Assert.Same(manager.Scenes.Main, manager.Scenes.GetOrCreateScene("MEADOW"));

            TerrainGrid terrain = manager.World.Terrain;
            Assert.Equal(WorldDimensions, terrain.WorldDimensions);
            Assert.Equal(2, terrain.TerrainsPerDimension);
            Assert.Equal(4, terrain.ActiveTerrainCount());
            Assert.All(terrain.GetTerrains(), segment => Assert.IsType<TerrainSegment>(segment));
            Assert.Equal(25f, terrain.GetHeight(0, 0), 3);
            Assert.Equal(25f, terrain.GetHeight(63, 40), 3);

            SceneSection saved = SaveFile.Load(manager.Saves.GetSaveFilePath(0)).GetSceneSection("Meadow");
            Assert.Equal(WorldDimensions, saved.Arda.WorldDimensions);
            string sceneFolder = manager.Saves.GetSceneDirectory(0, "Meadow");
            Assert.Equal(4, Directory.GetFiles(sceneFolder, "TerrainHeightData_*.raw").Length);
            Assert.Equal(8, Directory.GetFiles(sceneFolder, "TerrainMesh_*.bin").Length);
            Assert.DoesNotContain(Log.Messages, m => m.Contains("SQLite") || m.Contains("database command"));
        }

        [Fact]
        public void UnknownSceneIdLogsTheFailureFallsBackToTheTitleScreenAndLoadsNoWorld()
        {
            GameManager manager = StartGame("Nowhere");
            EngineLoop.RunFrames(120);

            Assert.Equal("TitleScreen", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Equal(LoadStageType.NotStarted, manager.SceneLoader.CurrentStage);
            Assert.Contains("Error: Failed to load scene 'Nowhere': no scene prefab found.", Log.Messages);
            Assert.Null(manager.Scenes.Main);
            Assert.Null(manager.World);
            Assert.False(manager.Saves.DoesSceneDirectoryExist(0, "Nowhere"));
        }
    }
}
