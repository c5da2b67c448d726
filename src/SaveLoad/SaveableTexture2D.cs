/*
 * Saves a Texture2D as a PNG through TextureUtils and loads it back. The file stem is built from
 * the scene save directory and a name that first passes through ReplaceSlashWithUnderscores.
 */
using Newtonsoft.Json;
using UnityEngine;
using IXNOREN.Utils;
using Path = System.IO.Path;

namespace IXNOREN.SaveLoad
{
    public sealed class SaveableTexture2D : SaveableObject
    {
        [JsonIgnore] public Texture2D Texture;
        
        /// <summary>
        /// Type tag written to JSON, distinguishing this PNG form from the raw-bytes Texture2DRaw
        /// form.
        /// </summary>
        public override SaveableObjectType ObjectType => SaveableObjectType.Texture2D;

        public SaveableTexture2D(Texture2D texture, int slot, string sceneId, string name = null)
        {
            name = StringUtils.ReplaceSlashWithUnderscores(name);
            Texture = texture;
            Path = System.IO.Path.Combine(GameManager.Instance.Saves.GetSceneDirectory(slot, sceneId), name ?? Texture.name);
        }

        public SaveableTexture2D(Color[] pixels, int width, int height, int slot, string sceneId, string name)
        {
            name = StringUtils.ReplaceSlashWithUnderscores(name);
            Texture = new Texture2D(width, height);
            Texture.SetPixels(pixels);
            Path = System.IO.Path.Combine(GameManager.Instance.Saves.GetSceneDirectory(slot, sceneId), name);
        }

        public SaveableTexture2D()
        {
        }

        /// <summary>
        /// Writing is done synchronously on the calling thread, unlike the raw and binary types,
        /// which queue a job.
        /// </summary>
        public override void OnSave()
        {
            TextureUtils.SavePng(Texture, Path);
        }

        public override void OnLoad()
        {
            // Apply uploads the loaded pixels to the GPU copy of the texture.
            Texture = TextureUtils.LoadPng(Path);
            Texture.Apply();
        }

        public override string Filename()
        {
            return Path + ".png";
        }
    }
}
