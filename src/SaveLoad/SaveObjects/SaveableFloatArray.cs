/*
 * Persists a two-dimensional float array as its own MessagePack file beside the scene's save data.
 * Saving hands a serialise-and-write job to the game's job queue. Loading reads and deserialises
 * the file synchronously. Both use CompressedSerializationOptions and the path from Filename.
 */
using System.IO;
using System.Threading;
using MessagePack;
using Newtonsoft.Json;
using IXNOREN.Utils;

namespace IXNOREN.SaveLoad.SaveObjects
{
    public sealed class SaveableFloatArray : SaveableObject
    {
        /// <summary>
        /// Kept out of JSON, so the array travels only through the .raw file.
        /// </summary>
        [JsonIgnore]
        public float[,] Data;

        public override SaveableObjectType ObjectType => SaveableObjectType.FloatArray;

        public SaveableFloatArray(float[,] data, int slot, string sceneId, string name)
        {
            Data = data;
            // Path has no extension, and Filename appends .raw.
            Path = System.IO.Path.Combine(GameManager.Instance.Saves.GetSceneDirectory(slot, sceneId), name);
        }

        public SaveableFloatArray()
        {
        }

        public override void OnSave()
        {
            if (Data == null)
                return;

            // The job holds a reference to the same array, not a copy, so changes made before the
            // job runs are written.
            var job = new SerializeAndWriteBinaryFloatArrayJob {
                Path = Filename(), File = new BinaryFloatArrayFile { Data = Data }
            };

            GameManager.Instance.Threads.EnqueueJob(job);
        }

        public override void OnLoad()
        {
            var path = Filename();

            if (!File.Exists(path)) {
                // When the file is missing, the failure is logged and Data keeps its previous
                // value.
                Logger.Error($"Failed to load SaveableFloatArray. File does not exist at '{path}'");
                return;
            }

            var bytes = File.ReadAllBytes(path);
            var binaryFile = MessagePackSerializer.Deserialize<BinaryFloatArrayFile>(bytes,
                CompressedSerializationOptions);

            Data = binaryFile.Data;
        }

        public override string Filename()
        {
            return $"{Path}.raw";
        }

        private sealed class SerializeAndWriteBinaryFloatArrayJob : JobBase
        {
            public string Path;

            public BinaryFloatArrayFile File;

            public override void Execute(CancellationToken cancellationToken = default)
            {
                var bytes = MessagePackSerializer.Serialize(File, CompressedSerializationOptions);
                // Creates the folder first so writing into a new scene directory succeeds. An
                // existing file is overwritten.
                new FileInfo(Path).Directory.Create();
                System.IO.File.WriteAllBytes(Path, bytes);
            }
        }

        [MessagePackObject]
        public sealed class BinaryFloatArrayFile
        {
            [Key(0)]
            public float[,] Data;
        }
    }
}
