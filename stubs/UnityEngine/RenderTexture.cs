// Stand-in for UnityEngine's RenderTexture: keeps its size, depth and format, and which one is active.
// Holds no pixels: nothing renders into it.

namespace UnityEngine
{
    /// <summary>
    /// A size and a format, with no pixels behind them.
    /// </summary>
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
        }

        /// <summary>The render texture that reads of pixels (Texture2D.ReadPixels) take from; null for the screen.</summary>
        public static RenderTexture active { get; set; }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }

        /// <summary>A new render texture of that description (as there is no memory to reuse, none is pooled).</summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            return new RenderTexture(width, height, depthBuffer, format);
        }

        /// <summary>Nothing to give back.</summary>
        public static void ReleaseTemporary(RenderTexture temp)
        {
        }

        /// <summary>Frees what the hardware would hold; here there is nothing to free.</summary>
        public void Release()
        {
        }
    }
}
