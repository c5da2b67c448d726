// Stand-in for UnityEngine's Texture2DArray: a stack of equally sized 2D slices. Its slices are filled
// on the GPU (Graphics.CopyTexture), which there is none of here, so it keeps its size and no pixels.
namespace UnityEngine
{
    /// <summary>
    /// An array of 2D textures of one size and format.
    /// </summary>
    public sealed class Texture2DArray : Texture
    {
        public Texture2DArray(int width, int height, int depth, TextureFormat textureFormat, int mipCount, bool linear)
        {
            this.width = width;
            this.height = height;
        }
    }
}
