// Stand-in for UnityEngine's ImageConversion: EncodeToPNG writes a real PNG (8-bit RGBA, from the
// texture's level 0, rows top first as PNG wants); LoadImage reads a PNG (8- or 16-bit grey, grey
// with alpha, RGB, RGBA or palette; not interlaced) into the texture, which becomes ARGB32 of the
// image's size, as Unity's does. Other image kinds give false.
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// PNG encoding and decoding for Texture2D.
    /// </summary>
    public static class ImageConversion
    {
        private static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        private static uint[] CrcTable;

        /// <summary>
        /// Unity requires the texture to be readable before encoding. This stub reads tex.Store
        /// directly and never checks, so it also encodes textures that Unity would refuse.
        /// </summary>
        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            int width = tex.width;
            int height = tex.height;
            byte[] raw = new byte[height * (width * 4 + 1)];
            int index = 0;
            for (int y = height - 1; y >= 0; --y)
            {
                raw[index++] = 0;
                for (int x = 0; x < width; ++x)
                {
                    Color32 c = tex.Store.Read(0, x, y, 0);
                    raw[index++] = c.r;
                    raw[index++] = c.g;
                    raw[index++] = c.b;
                    raw[index++] = c.a;
                }
            }
            using var output = new MemoryStream();
            output.Write(Signature, 0, Signature.Length);
            byte[] header = new byte[13];
            BinaryPrimitives.WriteUInt32BigEndian(header, (uint)width);
            BinaryPrimitives.WriteUInt32BigEndian(header.AsSpan(4), (uint)height);
            header[8] = 8;
            header[9] = 6;
            WriteChunk(output, "IHDR", header);
            using (var compressed = new MemoryStream())
            {
                using (var zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true))
                {
                    zlib.Write(raw, 0, raw.Length);
                }
                WriteChunk(output, "IDAT", compressed.ToArray());
            }
            WriteChunk(output, "IEND", Array.Empty<byte>());
            return output.ToArray();
        }

        /// <summary>
        /// markNonReadable is ignored here. In Unity, true frees the texture's CPU copy after
        /// upload so the texture is no longer readable; here the texture stays readable. Only PNG
        /// is decoded, while Unity's LoadImage also reads JPG, so JPG data gives false in this
        /// stub.
        /// </summary>
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable = false)
        {
            try
            {
                return DecodePng(tex, data);
            }
            catch (Exception exception) when (exception is InvalidDataException || exception is IndexOutOfRangeException || exception is ArgumentException || exception is EndOfStreamException)
            {
                return false;
            }
        }

        private static bool DecodePng(Texture2D tex, byte[] data)
        {
            if (data == null || data.Length < 8 || !data.AsSpan(0, 8).SequenceEqual(Signature))
            {
                return false;
            }
            int width = 0, height = 0, bitDepth = 0, colorType = 0, interlace = 0;
            byte[] palette = null;
            byte[] paletteAlpha = null;
            using var idat = new MemoryStream();
            int position = 8;
            while (position + 8 <= data.Length)
            {
                int length = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(position));
                string type = Encoding.ASCII.GetString(data, position + 4, 4);
                int start = position + 8;
                switch (type)
                {
                    case "IHDR":
                        width = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(start));
                        height = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(start + 4));
                        bitDepth = data[start + 8];
                        colorType = data[start + 9];
                        interlace = data[start + 12];
                        break;
                    case "PLTE":
                        palette = data.AsSpan(start, length).ToArray();
                        break;
                    case "tRNS":
                        paletteAlpha = data.AsSpan(start, length).ToArray();
                        break;
                    case "IDAT":
                        idat.Write(data, start, length);
                        break;
                }
                if (type == "IEND")
                {
                    break;
                }
                position = start + length + 4;
            }
            int channels = colorType switch { 0 => 1, 2 => 3, 3 => 1, 4 => 2, 6 => 4, _ => 0 };
            bool depthSupported = colorType == 3 ? bitDepth == 8 : (bitDepth == 8 || bitDepth == 16);
            if (width <= 0 || height <= 0 || channels == 0 || !depthSupported || interlace != 0 || (colorType == 3 && palette == null))
            {
                return false;
            }
            int bytesPerPixel = channels * bitDepth / 8;
            int stride = width * bytesPerPixel;
            byte[] pixels = new byte[height * stride];
            idat.Position = 0;
            using (var zlib = new ZLibStream(idat, CompressionMode.Decompress))
            {
                byte[] previous = new byte[stride];
                byte[] row = new byte[stride];
                for (int y = 0; y < height; ++y)
                {
                    int filter = zlib.ReadByte();
                    zlib.ReadExactly(row, 0, stride);
                    Unfilter(filter, row, previous, bytesPerPixel);
                    Buffer.BlockCopy(row, 0, pixels, y * stride, stride);
                    (previous, row) = (row, previous);
                }
            }
            tex.Reinitialize(width, height, TextureFormat.ARGB32, tex.mipmapCount > 1);
            int sampleSize = bitDepth / 8;
            for (int y = 0; y < height; ++y)
            {
                for (int x = 0; x < width; ++x)
                {
                    int offset = y * stride + x * bytesPerPixel;
                    byte Sample(int channel) => pixels[offset + channel * sampleSize];
                    Color32 color;
                    switch (colorType)
                    {
                        case 0:
                            color = new Color32(Sample(0), Sample(0), Sample(0), 255);
                            break;
                        case 2:
                            color = new Color32(Sample(0), Sample(1), Sample(2), 255);
                            break;
                        case 3:
                        {
                            int entry = pixels[offset];
                            byte alpha = paletteAlpha != null && entry < paletteAlpha.Length ? paletteAlpha[entry] : (byte)255;
                            color = new Color32(palette[entry * 3], palette[entry * 3 + 1], palette[entry * 3 + 2], alpha);
                            break;
                        }
                        case 4:
                            color = new Color32(Sample(0), Sample(0), Sample(0), Sample(1));
                            break;
                        default:
                            color = new Color32(Sample(0), Sample(1), Sample(2), Sample(3));
                            break;
                    }
                    tex.Store.Write(0, x, height - 1 - y, 0, color);
                }
            }
            tex.Apply();
            return true;
        }

        private static void Unfilter(int filter, byte[] row, byte[] previous, int bytesPerPixel)
        {
            for (int i = 0; i < row.Length; ++i)
            {
                int left = i >= bytesPerPixel ? row[i - bytesPerPixel] : 0;
                int up = previous[i];
                int upLeft = i >= bytesPerPixel ? previous[i - bytesPerPixel] : 0;
                int predictor;
                switch (filter)
                {
                    case 0:
                        predictor = 0;
                        break;
                    case 1:
                        predictor = left;
                        break;
                    case 2:
                        predictor = up;
                        break;
                    case 3:
                        predictor = (left + up) / 2;
                        break;
                    case 4:
                    {
                        int p = left + up - upLeft;
                        int pa = Math.Abs(p - left);
                        int pb = Math.Abs(p - up);
                        int pc = Math.Abs(p - upLeft);
                        predictor = pa <= pb && pa <= pc ? left : pb <= pc ? up : upLeft;
                        break;
                    }
                    default:
                        throw new InvalidDataException("Unknown PNG filter " + filter);
                }
                row[i] = (byte)(row[i] + predictor);
            }
        }

        private static void WriteChunk(Stream output, string type, byte[] content)
        {
            byte[] typeBytes = Encoding.ASCII.GetBytes(type);
            byte[] word = new byte[4];
            BinaryPrimitives.WriteUInt32BigEndian(word, (uint)content.Length);
            output.Write(word, 0, 4);
            output.Write(typeBytes, 0, 4);
            output.Write(content, 0, content.Length);
            uint crc = Crc(Crc(0xFFFFFFFFu, typeBytes), content) ^ 0xFFFFFFFFu;
            BinaryPrimitives.WriteUInt32BigEndian(word, crc);
            output.Write(word, 0, 4);
        }

        private static uint Crc(uint crc, byte[] bytes)
        {
            if (CrcTable == null)
            {
                var table = new uint[256];
                for (uint n = 0; n < 256; ++n)
                {
                    uint c = n;
                    for (int k = 0; k < 8; ++k)
                    {
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    }
                    table[n] = c;
                }
                CrcTable = table;
            }
            foreach (byte b in bytes)
            {
                crc = CrcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            return crc;
        }
    }
}
