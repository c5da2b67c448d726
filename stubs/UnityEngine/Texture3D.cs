// Stand-in for UnityEngine's Texture3D: a volume of pixels in the texture's format (see PixelStore),
// set and read x fastest, then y, then z.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A 3D texture whose pixels scripts can write.
    /// </summary>
    public sealed class Texture3D : Texture
    {
        internal readonly PixelStore Store;

        public Texture3D(int width, int height, int depth, TextureFormat format, bool mipChain)
        {
            Store = new PixelStore(format, width, height, depth, mipChain ? -1 : 1);
        }

        public override int width
        {
            get => Store.Width;
            set => throw new NotSupportedException("Texture3D's width can't be set.");
        }

        public override int height
        {
            get => Store.Height;
            set => throw new NotSupportedException("Texture3D's height can't be set.");
        }

        public override int mipmapCount => Store.MipCount;

        /// <summary>
        /// Sets every pixel of the mip level, x fastest, then y, then z.
        /// </summary>
        public void SetPixels(Color[] colors, int miplevel = 0)
        {
            int w = Store.MipWidth(miplevel);
            int h = Store.MipHeight(miplevel);
            int d = Store.MipDepth(miplevel);
            if (colors.Length < w * h * d)
            {
                throw new ArgumentException("SetPixels: " + colors.Length + " colours for a volume of " + w + "x" + h + "x" + d + ".");
            }
            for (int z = 0; z < d; ++z)
            {
                for (int y = 0; y < h; ++y)
                {
                    for (int x = 0; x < w; ++x)
                    {
                        Store.Write(miplevel, x, y, z, colors[x + y * w + z * w * h]);
                    }
                }
            }
        }

        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
        {
            if (updateMipmaps && Store.MipCount > 1)
            {
                Store.BuildMipmaps();
            }
        }
    }
}
