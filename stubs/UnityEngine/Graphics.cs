// Stand-in for UnityEngine's Graphics: copies and runs nothing, as no texture holds GPU data here.
using UnityEngine.Rendering;

namespace UnityEngine
{
    /// <summary>
    /// CopyTexture copies GPU-side data only (a texture's CPU-side pixels are not changed by it), and there is
    /// none here, so it does nothing. Command buffers are run by nothing.
    /// </summary>
    public static class Graphics
    {
        public static void CopyTexture(Texture src, Texture dst)
        {
        }

        public static void CopyTexture(Texture src, int srcElement, int srcMip, Texture dst, int dstElement, int dstMip)
        {
        }

        public static void ExecuteCommandBuffer(CommandBuffer buffer)
        {
        }
    }
}
