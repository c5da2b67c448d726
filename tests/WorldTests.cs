/*
 * Drives a full start of play: StartPlay loads the Meadow scene, and the test then reads the
 * screen dump, the log, the save file, the scene folder and the game's SQLite database to check
 * that each stage left its output. The second test starts with an unknown scene id and checks that
 * the game falls back to the title screen with a message box and creates no world, scene or scene
 * folder. Scalar runs one query and returns the first column of its first row.
 */
using System.IO;
using System.Linq;
using IXNOREN.SaveLoad;
using IXNOREN.World;
using Mono.Data.Sqlite;
using UnityEngine;
using Xunit;

namespace IXNOREN.Tests
{
    /// <summary>
    /// Starting play in a scene from the start: the shipped "Meadow" loads through its stages, its
    /// world generates, the game saves it and play begins with the HUD; an unknown scene loads nothing
    /// and the title screen tells why in a message box.
    /// </summary>
    public sealed class WorldTests : EngineTest
    {
        [Fact]
        public void MeadowGeneratesSavesAndStartsPlayWithTheHud()
        {
            GameManager manager = StartPlay();

            string screen = Example.Program.ShowScreen();
            Assert.StartsWith("scene MainGame | mode Game | paused False", screen);
            Assert.Contains("GameGui/Hud/PlayerState/Health/Current: 100", screen);
            Assert.Contains("GameGui/Hud/PlayerState/Stamina/Max: 100", screen);
            Assert.DoesNotContain("LoadScreen", screen);
            // Passing true also counts modules on inactive children, so every module in the prefab
            // must have logged completion exactly once.
            int modules = AssetFiles.Load<GameObject>("Scenes/Meadow/WorldGenerator.prefab").GetComponentsInChildren<WGModuleBase>(true).Length;
            Assert.Equal(modules, Log.Messages.Count(m => m.Contains("... Completed world generation module")));
            Assert.Contains(Log.Messages, m => m.Contains("Finished loading scene 'Meadow'"));

            // The world size is read back from the scene's section of save slot 0, so generation
            // settings were written to disk.
            Assert.Equal(512, SaveFile.Load(manager.Saves.GetSaveFilePath(0)).GetSceneSection("Meadow").Arda.WorldDimensions);
            string sceneFolder = manager.Saves.GetSceneDirectory(0, "Meadow");
            Assert.Equal(256, Directory.GetFiles(sceneFolder, "TerrainHeightData_*.raw").Length);
            Assert.Equal(256, Directory.GetFiles(sceneFolder, "Terrain_*_Grassland_Grass.raw").Length);

            // The clock is read before running 900 frames, so the comparison shows that game time
            // advances during play.
            float clock = manager.Scenes.Main.Clock.TotalElapsed;
            Command("frames 900");
            Assert.True(manager.Scenes.Main.Clock.TotalElapsed > clock);
            // Sync lets queued jobs, such as database writes, finish before the database file is
            // read.
            manager.Threads.Sync();
            using var database = new SqliteConnection("Data Source=" + Path.Combine(Path.GetDirectoryName(manager.Saves.GetSaveFilePath(0)), "IXNOREN.db"));
            database.Open();
            // Instances link to entities through entity_tid; exactly one default player must
            // exist.
            Assert.Equal(1L, Scalar(database, "select count(*) from entity_instance i join entity e on e.entity_tid = i.entity_tid where e.entity_id = 'player/default'"));
            Assert.True((long)Scalar(database, "select count(*) from entity_instance i join entity e on e.entity_tid = i.entity_tid where e.entity_id = 'rock'") > 5);
            // The stored clock is greater than the value read before the frames, so the scene row
            // was written after play ran.
            Assert.True((double)Scalar(database, "select clock_elapsed from scene where scene_id = 'meadow'") > clock);
            // Compared to three decimal places, since the value comes back as a double.
            Assert.Equal(0.5, (double)Scalar(database, "select wind_strength from scene where scene_id = 'meadow'"), 3);
        }

        [Fact]
        public void UnknownSceneIdFallsBackToTheTitleScreenWithAMessageBoxAndLoadsNoWorld()
        {
            GameManager manager = StartGame("Nowhere");
            // The failed load needs these frames to return to the title screen and show its
            // message box.
            EngineLoop.RunFrames(120);

            string screen = Example.Program.ShowScreen();
            Assert.StartsWith("scene TitleScreen | mode Menu", screen);
            // The box's name ends in a generated id of hex digits and dashes, so a pattern is
            // matched.
            Assert.Matches("TitleScreenGui/MessageBox_[-0-9a-f]+/Title: Scene Loading Failed", screen);
            Assert.Contains("/Message: Failed to get or create scene 'Nowhere'", screen);
            Command("click MessageBoxClose");
            Assert.Null(Object.FindObjectOfType<IXNOREN.UI.MessageBox>());
            Assert.Equal(LoadStageType.NotStarted, manager.SceneLoader.CurrentStage);
            Assert.Contains("Error: Failed to load scene 'Nowhere': no scene prefab found.", Log.Messages);
            Assert.Null(manager.Scenes.Main);
            Assert.Null(manager.World);
            // A failed load leaves no scene folder behind in save slot 0.
            Assert.False(manager.Saves.DoesSceneDirectoryExist(0, "Nowhere"));
        }

        /// <summary>
        /// count(*) comes back from ExecuteScalar as a long, which is why callers compare with 1L
        /// or cast.
        /// </summary>
        private static object Scalar(SqliteConnection database, string sql)
        {
            using SqliteCommand command = database.CreateCommand();
            command.CommandText = sql;
            return command.ExecuteScalar();
        }
    }
}
