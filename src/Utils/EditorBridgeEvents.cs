using UnityEngine;

namespace IXNOREN.Utils
{
    /// <summary>
    /// Requests from game code to the editor to save a texture as an asset at a project path. An
    /// editor-side listener does the saving; with none subscribed, a request does nothing.
    /// </summary>
    public sealed class EditorBridgeEvents
    {
        public delegate void OnSaveTexture2DAsset(Texture2D texture, string path);
        public event OnSaveTexture2DAsset SaveTexture2DAssetEvent;

        public delegate void OnSaveTexture2DArrayAsset(Texture2DArray texture, string path);
        public event OnSaveTexture2DArrayAsset SaveTexture2DArrayAssetEvent;

        public delegate void OnSaveTexture3DAsset(Texture3D texture, string path);
        public event OnSaveTexture3DAsset SaveTexture3DAssetEvent;

        public void TriggerSaveTexture2DAsset(Texture2D texture, string path)
        {
            SaveTexture2DAssetEvent?.Invoke(texture, path);
        }

        public void TriggerSaveTexture2DArrayAsset(Texture2DArray texture, string path)
        {
            SaveTexture2DArrayAssetEvent?.Invoke(texture, path);
        }

        public void TriggerSaveTexture3DAsset(Texture3D texture, string path)
        {
            SaveTexture3DAssetEvent?.Invoke(texture, path);
        }
    }
}
