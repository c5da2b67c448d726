/*
 * Base for assets saved in their own files next to the JSON save data. Each subclass supplies its
 * type tag, a file name derived from Path, and its own save and load routines. The shared
 * MessagePack options and an existence check live here.
 */
using System.IO;
using MessagePack;
using MessagePack.Resolvers;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace IXNOREN.SaveLoad
{
    public abstract class SaveableObject
    {
        /// <summary>
        /// Subclass writers and readers use these compressed options on both sides, so that files
        /// round-trip.
        /// </summary>
        public static readonly MessagePackSerializerOptions CompressedSerializationOptions =
            MessagePackSerializerOptions.Standard.WithCompression(MessagePackCompression.Lz4BlockArray);
        public static readonly MessagePackSerializerOptions UncompressedSerializationOptions =
            MessagePackSerializerOptions.Standard;
        
        public enum SaveableObjectType
        {
            Unknown,
            Texture2D,
            Texture2DRaw,
            IntArray,
            FloatArray,
            Mesh
        }
        /// <summary>
        /// File stem without an extension; each subclass's Filename adds its own suffix.
        /// </summary>
        public string Path;
        
        /// <summary>
        /// Written to JSON as the enum name instead of its number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public abstract SaveableObjectType ObjectType { get; }

        public abstract string Filename();
        public abstract void OnSave();
        public abstract void OnLoad();

        /// <summary>
        /// Checks the full file name with its extension, not the bare Path.
        /// </summary>
        public bool Exists()
        {
            return File.Exists(Filename());
        }
    }
}
