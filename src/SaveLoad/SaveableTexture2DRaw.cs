/*
 * Saves a Texture2D's raw bytes, together with its size, format, mip count, wrap mode and filter
 * mode, to an LZ4-compressed MessagePack file, and recreates a matching texture on load. OnSave
 * gathers everything on the calling thread and queues a job that serializes and writes the file.
 * OnLoad reads it synchronously, builds a texture with the saved layout, loads the bytes and
 * uploads them.
 */
using System.IO;
using MessagePack;
using Newtonsoft.Json;
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.SaveLoad
{
    public sealed class SaveableTexture2DRaw : SaveableObject
    {
        /// <summary>
        /// Excluded from JSON; pixel data is stored only in the .raw file.
        /// </summary>
        [JsonIgnore] public Texture2D Texture;
        public override SaveableObjectType ObjectType => SaveableObjectType.Texture2DRaw;
        public SaveableTexture2DRaw(Texture2D texture, int slot, string sceneId, string name = null)
        {
            Texture = texture;
            // The name is used as given here, and the texture's own name is the fallback when it
            // is null.
            Path = System.IO.Path.Combine(GameManager.Instance.Saves.GetSceneDirectory(slot, sceneId), name ?? Texture.name);
        }
        
        public SaveableTexture2DRaw(Color[] pixels, int width, int height, int slot, string sceneId, string name)
        {
            name = StringUtils.ReplaceSlashWithUnderscores(name);
            Texture = new Texture2D(width, height);
            // Copies the colours into a new width by height texture that uses Unity's default
            // format.
            Texture.SetPixels(pixels);
            Path = System.IO.Path.Combine(GameManager.Instance.Saves.GetSceneDirectory(slot, sceneId), name);
        }

        public SaveableTexture2DRaw()
        {
        }
        
        public override void OnSave()
        {
            // Nothing is written when no texture is set.
            if (Texture == null)
            {
                return;
            }
            
            // The bytes are in the texture's own format and include every mip level, which is why
            // format and mip count are saved beside them.
            byte[] data = Texture.GetRawTextureData();
            // Format, wrap mode and filter mode are stored as ints and cast back to their enums on
            // load.
            GameManager.Instance.Threads.EnqueueJob(new SerializeAndWriteBinaryTexture2DJob
            {
                Path = Filename(),
                File = new BinaryTexture2DRawFile
                {
                    Width = Texture.width,
                    Height = Texture.height,
                    DataLength = data.Length,
                    TextureFormat = (int)Texture.format,
                    MipmapCount = Texture.mipmapCount,
                    WrapMode = (int)Texture.wrapMode,
                    FilterMode = (int)Texture.filterMode,
                    Data = data
                }
            });
        }

        public override void OnLoad()
        {
            string filePath = Filename();
            if (!File.Exists(filePath))
            {
                Logger.Error($"Failed to load SaveableTexture2DRaw. File does not exist at '{filePath}'");
                return;
            }
            
            BinaryTexture2DRawFile deserializedData = MessagePackSerializer.Deserialize<BinaryTexture2DRawFile>(File.ReadAllBytes(filePath), CompressedSerializationOptions);
            // Recreated with the saved format and mip count so that the raw bytes fit its layout;
            // the final true creates the texture as linear rather than sRGB.
            Texture = new Texture2D(deserializedData.Width, deserializedData.Height, (TextureFormat)deserializedData.TextureFormat, deserializedData.MipmapCount, true);
            Texture.wrapMode = (TextureWrapMode)deserializedData.WrapMode;
            Texture.filterMode = (FilterMode)deserializedData.FilterMode;
            // The byte count must match what format, size and mip count imply; for example, 4 by 4
            // RGBA32 with one level needs 64 bytes.
            Texture.LoadRawTextureData(deserializedData.Data);
            // Apply uploads the loaded bytes to the GPU.
            Texture.Apply();
        }

        public override string Filename()
        {
            return Path + ".raw";
        }

        #region Binary
        
        /// <summary>
        /// Key numbers identify fields in saved files and must stay stable for existing files to
        /// load.
        /// </summary>
        [MessagePackObject]
        public sealed class BinaryTexture2DRawFile
        {
            [Key(0)] public int Width;
            [Key(1)] public int Height;
            [Key(2)] public int DataLength;
            [Key(3)] public int TextureFormat;
            [Key(4)] public int MipmapCount;
            [Key(5)] public int WrapMode;
            [Key(6)] public int FilterMode;
            [Key(7)] public byte[] Data;
        }
        
        private sealed class SerializeAndWriteBinaryTexture2DJob : JobBase
        {
            public string Path;
            public BinaryTexture2DRawFile File;

            public override void Execute(System.Threading.CancellationToken cancellationToken)
            {
                byte[] buffer = MessagePackSerializer.Serialize(File, CompressedSerializationOptions);
                // Creates the folder first, so that writing into a new scene directory succeeds.
                new FileInfo(Path).Directory.Create();
                System.IO.File.WriteAllBytes(Path, buffer);
            }
        }
        #endregion
    }
}
