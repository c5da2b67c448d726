/*
 * Writes files into the persistent data path, starts the game, and checks how SaveManager and the
 * saveable objects handle them. Each saveable test follows one order. OnSave writes the object's
 * data, and Threads.Sync is called before anything is read back. The object then goes through
 * JSON, and OnLoad on the copy reads the data back from disk. The second constructor argument
 * picks which file is used, so a value that was never saved finds nothing.
 */
using System.IO;
using IXNOREN.SaveLoad;
using IXNOREN.SaveLoad.SaveObjects;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

namespace IXNOREN.Tests
{
    /// <summary>
    /// Save slots as the game fills and empties them, and the save objects written beside a
    /// scene's save and read back.
    /// </summary>
    public sealed class SaveTests : EngineTest
    {
        /// <summary>
        /// As the save file holds it: the JSON keeps the path, the data is read from its own file.
        /// </summary>
        private static T ThroughSaveFile<T>(T saved) => JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(saved));

        [Fact]
        public void UnreadableSaveLeavesItsSlotOpenAndOutOfRangeSlotsAreIgnored()
        {
            // A Slot1 folder is built by hand with unparseable save content before the game starts
            // and reads its slots.
            string slot1 = Path.Combine(SaveFileNames.PersistentDataPath, "Saves", "Slot1");
            Directory.CreateDirectory(slot1);
            File.WriteAllText(Path.Combine(slot1, SaveFileNames.SaveFile), "{ not json");

            // StartGame reads the slots, so the bad file must already exist before this call.
            SaveManager saves = StartGame().Saves;

            // A slot whose details fail to deserialize is reported open. The failure is logged at
            // Error severity, and GameLog records it as "Error: message".
            Assert.True(saves.IsSlotOpen(1));
            Assert.Contains("Error: Exception encountered while deserializing saved game details in slot 1.", Log.Messages);
            Assert.Null(saves.LoadSaveFile());
            // Indices at NumSaveSlots and below zero are out of range, and they report not open
            // instead of throwing.
            Assert.False(saves.IsSlotOpen(SaveManager.NumSaveSlots));
            Assert.False(saves.IsSlotOpen(-1));
            // Deleting an out-of-range slot is ignored. The check below takes that index to be
            // slot 3 and expects no folder for it.
            saves.DeleteSave(SaveManager.NumSaveSlots);
            Assert.False(Directory.Exists(Path.Combine(SaveFileNames.PersistentDataPath, "Saves", "Slot3")));
        }

        [Fact]
        public void SaveableFloatArrayIsReadBackAsWrittenAndAMissingFileKeepsTheData()
        {
            GameManager game = StartGame();
            // A 3 x 2 array with negative and fractional values, so both dimensions and the exact
            // floats are checked after the round trip.
            var data = new float[3, 2] { { 0f, 1.5f }, { -2f, 3.25f }, { 4f, 5f } };
            var saved = new SaveableFloatArray(data, 0, SceneId, "Heights");

            saved.OnSave();
            game.Threads.Sync();
            // loaded holds only what the JSON carried, so OnLoad has to fill Data from the file
            // OnSave wrote.
            SaveableFloatArray loaded = ThroughSaveFile(saved);
            loaded.OnLoad();

            Assert.Equal(new[] { 3, 2 }, new[] { loaded.Data.GetLength(0), loaded.Data.GetLength(1) });
            Assert.Equal(data, loaded.Data);

            // Argument 1 instead of 0 points at a file that was never written.
            var missing = new SaveableFloatArray(data, 1, SceneId, "Heights");
            missing.OnLoad();
            // When the load fails, the array instance already held is kept rather than replaced,
            // and an error is logged.
            Assert.Same(data, missing.Data);
            Assert.Contains(Log.Messages, m => m.StartsWith("Error: Failed to load SaveableFloatArray."));
        }

        [Fact]
        public void SaveableTexture2DRawKeepsPixelsSizeFormatAndSampler()
        {
            GameManager game = StartGame();
            // RGBAFloat with Clamp and Point, which differ from Unity's defaults of Repeat and
            // Bilinear. The check therefore shows that format and sampler settings are restored,
            // not only the pixels.
            var texture = new Texture2D(2, 2, TextureFormat.RGBAFloat, false) { name = "Splat", wrapMode = TextureWrapMode.Clamp, filterMode = FilterMode.Point };
            Color[] pixels = { Color.red, Color.green, Color.blue, new Color(0.25f, 0.5f, 0.75f, 1f) };
            texture.SetPixels(pixels);
            texture.Apply();

            new SaveableTexture2DRaw(texture, 0, SceneId).OnSave();
            game.Threads.Sync();
            // A fresh wrapper is serialized rather than the saved one, so OnLoad must take its
            // pixels from the file the first wrapper wrote.
            SaveableTexture2DRaw loaded = ThroughSaveFile(new SaveableTexture2DRaw(texture, 0, SceneId));
            loaded.OnLoad();

            Assert.Equal((2, 2, TextureFormat.RGBAFloat), (loaded.Texture.width, loaded.Texture.height, loaded.Texture.format));
            Assert.Equal((TextureWrapMode.Clamp, FilterMode.Point), (loaded.Texture.wrapMode, loaded.Texture.filterMode));
            Assert.Equal(pixels, loaded.Texture.GetPixels());
        }

        [Fact]
        public void SaveableMeshKeepsVerticesAndTangents()
        {
            GameManager game = StartGame();
            var mesh = new Mesh { name = "Hull" };
            mesh.vertices = new[] { Vector3.zero, Vector3.right, Vector3.forward };
            // Tangent w values of 1 and -1 show whether the handedness sign survives.
            mesh.tangents = new[] { new Vector4(1f, 0f, 0f, 1f), new Vector4(1f, 0f, 0f, -1f), new Vector4(0f, 0f, 1f, 1f) };
            // The indices make the three vertices a valid triangle. Only vertices and tangents are
            // compared.
            mesh.SetIndices(new[] { 0, 1, 2 }, MeshTopology.Triangles, 0);

            new SaveableMesh(mesh, 0, SceneId).OnSave();
            game.Threads.Sync();
            SaveableMesh loaded = ThroughSaveFile(new SaveableMesh(mesh, 0, SceneId));
            loaded.OnLoad();

            Assert.Equal(mesh.vertices, loaded.Mesh.vertices);
            Assert.Equal(mesh.tangents, loaded.Mesh.tangents);
        }
    }
}
