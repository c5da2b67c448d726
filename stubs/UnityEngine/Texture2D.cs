// Stand-in for UnityEngine's Texture2D: pixel storage in the texture's format (see PixelStore),
// with SetPixel(s), GetPixel(s), GetPixelBilinear, raw data (GetRawTextureData, LoadRawTextureData,
// SetPixelData), Apply (rebuilds the mip levels) and ReadPixels (the render textures here hold no
// pixels, so it leaves the texture as it is). PNG encoding and decoding are in ImageConversion.
using System;
using System.Runtime.InteropServices;
using Unity.Collections;

namespace UnityEngine
{
    /// <summary>
    /// A 2D texture whose pixels scripts can read and write.
    /// </summary>
    public class Texture2D : Texture
    {
        internal PixelStore Store;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true, false)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            Store = new PixelStore(textureFormat, width, height, 1, mipChain ? -1 : 1);
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, int mipCount, bool linear)
        {
            Store = new PixelStore(textureFormat, width, height, 1, mipCount);
        }

        public override int width
        {
            get => Store.Width;
            set => throw new NotSupportedException("Texture2D's width can't be set; use Reinitialize.");
        }

        public override int height
        {
            get => Store.Height;
            set => throw new NotSupportedException("Texture2D's height can't be set; use Reinitialize.");
        }

        public TextureFormat format => Store.Format;

        public override int mipmapCount => Store.MipCount;

        /// <summary>
        /// Gives the texture a new size, keeping its format and mip setting; the pixels are cleared.
        /// </summary>
        public bool Reinitialize(int width, int height)
        {
            Reinitialize(width, height, Store.Format, Store.MipCount > 1);
            return true;
        }

        internal void Reinitialize(int width, int height, TextureFormat format, bool hasMipMap)
        {
            Store = new PixelStore(format, width, height, 1, hasMipMap ? -1 : 1);
        }

        #region Pixels
        public Color GetPixel(int x, int y, int mipLevel = 0)
        {
            return Store.Read(mipLevel, PixelStore.Wrap(x, Store.MipWidth(mipLevel), wrapMode), PixelStore.Wrap(y, Store.MipHeight(mipLevel), wrapMode), 0);
        }

        public void SetPixel(int x, int y, Color color, int mipLevel = 0)
        {
            Store.Write(mipLevel, PixelStore.Wrap(x, Store.MipWidth(mipLevel), wrapMode), PixelStore.Wrap(y, Store.MipHeight(mipLevel), wrapMode), 0, color);
        }

        /// <summary>
        /// The colour at normalized coordinates (0..1), blended from the four nearest pixels; pixel
        /// centres sit at (i + 0.5) / size.
        /// </summary>
        public Color GetPixelBilinear(float u, float v, int mipLevel = 0)
        {
            int w = Store.MipWidth(mipLevel);
            int h = Store.MipHeight(mipLevel);
            float x = u * w - 0.5f;
            float y = v * h - 0.5f;
            int x0 = (int)Math.Floor(x);
            int y0 = (int)Math.Floor(y);
            float fx = x - x0;
            float fy = y - y0;
            Color c00 = GetPixel(x0, y0, mipLevel);
            Color c10 = GetPixel(x0 + 1, y0, mipLevel);
            Color c01 = GetPixel(x0, y0 + 1, mipLevel);
            Color c11 = GetPixel(x0 + 1, y0 + 1, mipLevel);
            Color bottom = c00 + (c10 - c00) * fx;
            Color top = c01 + (c11 - c01) * fx;
            return bottom + (top - bottom) * fy;
        }

        public Color[] GetPixels(int miplevel = 0)
        {
            return GetPixels(0, 0, Store.MipWidth(miplevel), Store.MipHeight(miplevel), miplevel);
        }

        /// <summary>
        /// The block's pixels, row by row from the bottom.
        /// </summary>
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight, int miplevel = 0)
        {
            CheckBlock(x, y, blockWidth, blockHeight, miplevel);
            var colors = new Color[blockWidth * blockHeight];
            for (int row = 0; row < blockHeight; ++row)
            {
                for (int column = 0; column < blockWidth; ++column)
                {
                    colors[row * blockWidth + column] = Store.Read(miplevel, x + column, y + row, 0);
                }
            }
            return colors;
        }

        public void SetPixels(Color[] colors, int miplevel = 0)
        {
            SetPixels(0, 0, Store.MipWidth(miplevel), Store.MipHeight(miplevel), colors, miplevel);
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors, int miplevel = 0)
        {
            CheckBlock(x, y, blockWidth, blockHeight, miplevel);
            if (colors.Length < blockWidth * blockHeight)
            {
                throw new ArgumentException("SetPixels: " + colors.Length + " colours for a block of " + blockWidth + "x" + blockHeight + ".");
            }
            for (int row = 0; row < blockHeight; ++row)
            {
                for (int column = 0; column < blockWidth; ++column)
                {
                    Store.Write(miplevel, x + column, y + row, 0, colors[row * blockWidth + column]);
                }
            }
        }

        private void CheckBlock(int x, int y, int blockWidth, int blockHeight, int miplevel)
        {
            if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > Store.MipWidth(miplevel) || y + blockHeight > Store.MipHeight(miplevel))
            {
                throw new ArgumentException("Texture rectangle is out of bounds (" + x + " + " + blockWidth + " > " + Store.MipWidth(miplevel) + " or " + y + " + " + blockHeight + " > " + Store.MipHeight(miplevel) + ")");
            }
        }

        /// <summary>
        /// The render textures here hold no pixels, so there is nothing to read back: the texture
        /// keeps its pixels.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
        }

        /// <summary>
        /// Rebuilds the mip levels from level 0 when asked and the texture has any.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
        {
            if (updateMipmaps && Store.MipCount > 1)
            {
                Store.BuildMipmaps();
            }
        }
        #endregion

        #region Raw data
        /// <summary>
        /// A copy of all mip levels' bytes, in the texture's format.
        /// </summary>
        public byte[] GetRawTextureData()
        {
            return (byte[])Store.Data.Clone();
        }

        /// <summary>
        /// The raw data read as T (float for RFloat, Color for RGBAFloat, Color32 for RGBA32), as a
        /// copy: writing to it does not change the texture.
        /// </summary>
        public NativeArray<T> GetRawTextureData<T>() where T : struct
        {
            return new NativeArray<T>(MemoryMarshal.Cast<byte, T>(Store.Data).ToArray(), Allocator.None);
        }

        /// <summary>
        /// Fills all mip levels from bytes in the texture's format; the size must match.
        /// </summary>
        public void LoadRawTextureData(byte[] data)
        {
            if (data == null || data.Length < Store.Data.Length)
            {
                throw new ArgumentException("LoadRawTextureData: " + (data?.Length ?? 0) + " bytes given, " + Store.Data.Length + " needed.");
            }
            Buffer.BlockCopy(data, 0, Store.Data, 0, Store.Data.Length);
        }

        /// <summary>
        /// Fills one mip level from values in the texture's format, from sourceDataStartIndex on.
        /// </summary>
        public void SetPixelData<T>(T[] data, int mipLevel, int sourceDataStartIndex = 0) where T : struct
        {
            Store.SetLevelBytes(MemoryMarshal.AsBytes(data.AsSpan(sourceDataStartIndex)), mipLevel);
        }
        #endregion
    }
}
