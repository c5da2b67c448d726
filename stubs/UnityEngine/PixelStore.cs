// Not part of Unity's API: the pixel memory behind the stand-in's Texture2D and Texture3D. Pixels
// are kept as bytes in the texture's format (RGBA32: r,g,b,a bytes; ARGB32: a,r,g,b; R8: one byte;
// RFloat: one float; RGBAFloat: four floats; DXT5: 16-byte blocks of 4x4 pixels, kept but not
// decoded), mip level after mip level, each level slice after slice, rows from the bottom, x
// fastest: the layout GetRawTextureData returns.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A texture's pixels in its format.
    /// </summary>
    internal sealed class PixelStore
    {
        internal readonly TextureFormat Format;
        internal readonly int Width;
        internal readonly int Height;
        internal readonly int Depth;
        internal readonly int MipCount;
        internal byte[] Data;

        /// <summary>
        /// depth is 1 for a 2D texture, or the depth of a volume (halved with each mip, as width
        /// and height are).
        /// </summary>
        internal PixelStore(TextureFormat format, int width, int height, int depth, int mipCount)
        {
            Format = format;
            Width = Math.Max(1, width);
            Height = Math.Max(1, height);
            Depth = Math.Max(1, depth);
            int fullChain = FullMipCount(Width, Height, Depth);
            MipCount = mipCount <= 0 ? fullChain : Math.Min(mipCount, fullChain);
            Data = new byte[LevelOffset(MipCount)];
        }

        internal static int FullMipCount(int width, int height, int depth)
        {
            int largest = Math.Max(width, Math.Max(height, depth));
            int count = 1;
            while (largest > 1)
            {
                largest >>= 1;
                count++;
            }
            return count;
        }

        internal static bool IsCompressed(TextureFormat format) => format == TextureFormat.DXT5;

        internal static int BytesPerPixel(TextureFormat format)
        {
            switch (format)
            {
                case TextureFormat.R8:
                    return 1;
                case TextureFormat.RGBA32:
                case TextureFormat.ARGB32:
                case TextureFormat.RFloat:
                    return 4;
                case TextureFormat.RGBAFloat:
                    return 16;
                // Constructing a store for any format other than the five named above and DXT5
                // throws here, through LevelOffset and SliceSize, unlike Unity, whose textures
                // also take many more uncompressed formats, such as RGB24.
                default:
                    throw new ArgumentException("Unsupported texture format " + format);
            }
        }

        internal int MipWidth(int mip) => Math.Max(1, Width >> mip);

        internal int MipHeight(int mip) => Math.Max(1, Height >> mip);

        internal int MipDepth(int mip) => Math.Max(1, Depth >> mip);

        internal int SliceSize(int mip)
        {
            if (IsCompressed(Format))
            {
                return ((MipWidth(mip) + 3) / 4) * ((MipHeight(mip) + 3) / 4) * 16;
            }
            return MipWidth(mip) * MipHeight(mip) * BytesPerPixel(Format);
        }

        internal int LevelSize(int mip) => SliceSize(mip) * MipDepth(mip);

        internal int LevelOffset(int mip)
        {
            int offset = 0;
            for (int level = 0; level < mip; ++level)
            {
                offset += LevelSize(level);
            }
            return offset;
        }

        /// <summary>
        /// Copies bytes into one mip level (all of it, or as much as the bytes cover).
        /// </summary>
        internal void SetLevelBytes(ReadOnlySpan<byte> bytes, int mip)
        {
            int size = LevelSize(mip);
            if (bytes.Length < size)
            {
                throw new ArgumentException("The data holds " + bytes.Length + " bytes; mip level " + mip + " needs " + size + ".");
            }
            bytes.Slice(0, size).CopyTo(Data.AsSpan(LevelOffset(mip), size));
        }

        private int PixelOffset(int mip, int x, int y, int z)
        {
            return LevelOffset(mip) + z * SliceSize(mip) + (y * MipWidth(mip) + x) * BytesPerPixel(Format);
        }

        internal Color Read(int mip, int x, int y, int z)
        {
            if (IsCompressed(Format))
            {
                Debug.LogError("Reading pixels of a compressed texture (" + Format + ") is not supported.");
                return default;
            }
            int offset = PixelOffset(mip, x, y, z);
            switch (Format)
            {
                case TextureFormat.R8:
                    return new Color(Data[offset] / 255f, 0f, 0f, 1f);
                case TextureFormat.RGBA32:
                case TextureFormat.ARGB32:
                {
                    int red = offset + RedIndex(Format);
                    return new Color32(Data[red], Data[red + 1], Data[red + 2], Data[offset + AlphaIndex(Format)]);
                }
                case TextureFormat.RFloat:
                    return new Color(BitConverter.ToSingle(Data, offset), 0f, 0f, 1f);
                default:
                    return new Color(
                        BitConverter.ToSingle(Data, offset),
                        BitConverter.ToSingle(Data, offset + 4),
                        BitConverter.ToSingle(Data, offset + 8),
                        BitConverter.ToSingle(Data, offset + 12));
            }
        }

        internal void Write(int mip, int x, int y, int z, Color color)
        {
            if (IsCompressed(Format))
            {
                Debug.LogError("Writing pixels of a compressed texture (" + Format + ") is not supported.");
                return;
            }
            int offset = PixelOffset(mip, x, y, z);
            switch (Format)
            {
                case TextureFormat.R8:
                    Data[offset] = ((Color32)color).r;
                    break;
                case TextureFormat.RGBA32:
                case TextureFormat.ARGB32:
                {
                    Color32 c = color;
                    int red = offset + RedIndex(Format);
                    Data[red] = c.r;
                    Data[red + 1] = c.g;
                    Data[red + 2] = c.b;
                    Data[offset + AlphaIndex(Format)] = c.a;
                    break;
                }
                case TextureFormat.RFloat:
                    BitConverter.TryWriteBytes(Data.AsSpan(offset, 4), color.r);
                    break;
                default:
                    BitConverter.TryWriteBytes(Data.AsSpan(offset, 4), color.r);
                    BitConverter.TryWriteBytes(Data.AsSpan(offset + 4, 4), color.g);
                    BitConverter.TryWriteBytes(Data.AsSpan(offset + 8, 4), color.b);
                    BitConverter.TryWriteBytes(Data.AsSpan(offset + 12, 4), color.a);
                    break;
            }
        }

        /// <summary>
        /// Where red (then green, blue) and alpha sit in a pixel of a byte-per-channel format.
        /// </summary>
        private static int RedIndex(TextureFormat format) => format == TextureFormat.ARGB32 ? 1 : 0;

        private static int AlphaIndex(TextureFormat format) => format == TextureFormat.ARGB32 ? 0 : 3;

        /// <summary>
        /// Rebuilds every mip level above 0 by averaging 2x2 (2x2x2 for volumes) pixels of the level
        /// below.
        /// </summary>
        internal void BuildMipmaps()
        {
            if (IsCompressed(Format))
            {
                return;
            }
            for (int mip = 1; mip < MipCount; ++mip)
            {
                int sourceWidth = MipWidth(mip - 1);
                int sourceHeight = MipHeight(mip - 1);
                int sourceDepth = MipDepth(mip - 1);
                for (int z = 0; z < MipDepth(mip); ++z)
                {
                    for (int y = 0; y < MipHeight(mip); ++y)
                    {
                        for (int x = 0; x < MipWidth(mip); ++x)
                        {
                            Color sum = new Color(0f, 0f, 0f, 0f);
                            int count = 0;
                            int zEnd = Depth > 1 ? 2 : 1;
                            for (int dz = 0; dz < zEnd; ++dz)
                            {
                                for (int dy = 0; dy < 2; ++dy)
                                {
                                    for (int dx = 0; dx < 2; ++dx)
                                    {
                                        int sx = Math.Min(x * 2 + dx, sourceWidth - 1);
                                        int sy = Math.Min(y * 2 + dy, sourceHeight - 1);
                                        int sz = Math.Min(z * 2 + dz, sourceDepth - 1);
                                        sum += Read(mip - 1, sx, sy, sz);
                                        count++;
                                    }
                                }
                            }
                            Write(mip, x, y, z, sum / count);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps a coordinate outside 0..size-1 back inside as the wrap mode says.
        /// </summary>
        internal static int Wrap(int value, int size, TextureWrapMode mode)
        {
            switch (mode)
            {
                case TextureWrapMode.Clamp:
                    return Math.Clamp(value, 0, size - 1);
                case TextureWrapMode.Mirror:
                {
                    int period = size * 2;
                    int m = ((value % period) + period) % period;
                    return m < size ? m : period - 1 - m;
                }
                case TextureWrapMode.MirrorOnce:
                {
                    int m = value < 0 ? -value - 1 : value;
                    return Math.Clamp(m, 0, size - 1);
                }
                default:
                    return ((value % size) + size) % size;
            }
        }
    }
}
