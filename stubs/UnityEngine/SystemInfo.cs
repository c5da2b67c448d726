// Stand-in for UnityEngine's SystemInfo: what the game checks of the machine. Texture formats are
// supported when the stand-in's textures can hold them (all the formats TextureFormat lists); render
// texture formats all are, as RenderTexture keeps its format and holds no pixels.
// There is no graphics device: the stand-in takes any shader and runs none, and reports shader
// model 5.0 (50), the level of the desktop graphics APIs the game is made for.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Capabilities of the machine the game runs on.
    /// </summary>
    public static class SystemInfo
    {
        public static int graphicsShaderLevel => 50;

        public static bool SupportsTextureFormat(TextureFormat format)
        {
            return Enum.IsDefined(typeof(TextureFormat), format);
        }

        public static bool SupportsRenderTextureFormat(RenderTextureFormat format)
        {
            return Enum.IsDefined(typeof(RenderTextureFormat), format);
        }
    }
}
