// Stand-in for UnityEngine's Texture2DArray: a stack of equally sized 2D slices, with pixel memory
// in the texture's format (see PixelStore).
namespace UnityEngine
{
    /// <summary>
    /// An array of 2D textures of one size and format.
    /// </summary>
    public sealed class Texture2DArray : Texture
    {
        internal readonly PixelStore Store;

        public Texture2DArray(int width, int height, int depth, TextureFormat textureFormat, int mipCount, bool linear)
        {
            Store = new PixelStore(textureFormat, width, height, depth, mipCount, false);
        }

        public override int width
        {
            get => Store.Width;
            set => throw new System.NotSupportedException("Texture2DArray's width can't be set.");
        }

        public override int height
        {
            get => Store.Height;
            set => throw new System.NotSupportedException("Texture2DArray's height can't be set.");
        }

        public int depth => Store.Depth;

        public TextureFormat format => Store.Format;

        public override int mipmapCount => Store.MipCount;
    }
}
