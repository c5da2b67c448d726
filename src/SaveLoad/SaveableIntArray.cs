/*
 * Persists a two-dimensional int grid to its own LZ4-compressed MessagePack file, while JSON keeps
 * only Path and the type tag. OnSave wraps the grid in BinaryIntArrayFile and queues a background
 * job that serializes and writes it. OnLoad reads the same file synchronously and replaces Data.
 * Path is the extensionless stem, and Filename adds the .raw extension that both directions use.
 */
using System.IO;
using MessagePack;
using Newtonsoft.Json;
using IXNOREN.Utils;

namespace IXNOREN.SaveLoad
{
    public sealed class SaveableIntArray : SaveableObject
    {
        /// <summary>
        /// Kept out of JSON; the grid reaches disk only through the binary file that OnSave writes.
        /// </summary>
        [JsonIgnore] public int[,] Data;

        public override SaveableObjectType ObjectType => SaveableObjectType.IntArray;

        public SaveableIntArray(int[,] data, int slot, string sceneId, string name)
        {
            Data = data;
            // Path is the scene save directory joined with the name, with no extension; Filename
            // appends .raw.
            Path = System.IO.Path.Combine(GameManager.Instance.Saves.GetSceneDirectory(slot, sceneId), name);
        }

        public SaveableIntArray()
        {
        }

        public override void OnSave()
        {
            // Nothing is queued when no grid is set, so any file already on disk is left as it
            // was.
            if (Data == null)
            {
                return;
            }
            
            // The job holds a reference to Data, not a copy, so changes made to the grid before
            // the job runs end up in the file.
            GameManager.Instance.Threads.EnqueueJob(new SerializeAndWriteBinaryIntArrayJob
            {
                Path = Filename(),
                File = new BinaryIntArrayFile { Data = Data }
            });
        }

        public override void OnLoad()
        {
            string filePath = Filename();
            if (!File.Exists(filePath))
            {
                Logger.Error($"Failed to load SaveableIntArray. File does not exist at '{filePath}'");
                return;
            }

            // Must use the same compressed options as the writer job, or the LZ4 block data will
            // not decode.
            BinaryIntArrayFile deserializedData = MessagePackSerializer.Deserialize<BinaryIntArrayFile>(File.ReadAllBytes(filePath), CompressedSerializationOptions);
            Data = deserializedData.Data;
        }

        public override string Filename()
        {
            return Path + ".raw";
        }

        #region Binary

        [MessagePackObject]
        public sealed class BinaryIntArrayFile
        {
            [Key(0)] public int[,] Data;
        }
        
        private sealed class SerializeAndWriteBinaryIntArrayJob : JobBase
        {
            public string Path;
            public BinaryIntArrayFile File;

            public override void Execute(System.Threading.CancellationToken cancellationToken)
            {
                byte[] buffer = MessagePackSerializer.Serialize(File, CompressedSerializationOptions);
                // Creates the target folder first, so writing into a new slot or scene directory
                // does not fail.
                new FileInfo(Path).Directory.Create();
                System.IO.File.WriteAllBytes(Path, buffer);
            }
        }
        
        #endregion
    }
}
