/*
 * Copies a Texture2D's size and pixel colors once into a managed array, so later lookups by
 * integer coordinate read that array instead of the texture. Sample and SampleSingle pass
 * coordinates through MathUtils.ModCircular before indexing, while SampleSingleNoNeg uses plain %.
 */
using UnityEngine;

namespace IXNOREN.Utils
{
    public sealed class TextureData
    {
        public Texture2D Source { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public Color[] Pixels { get; private set; }

        public TextureData(Texture2D texture, bool preprocessBilinear)
        {
            Source = texture;
            Width = Source.width;
            Height = Source.height;
            // GetPixels needs a readable texture and returns rows bottom to top, each left to
            // right, which matches the x + y * Width index the samplers use.
            if (!preprocessBilinear)
            {
                Pixels = Source.GetPixels();
            }
            else
            {
                Pixels = new Color[Width * Height];
                for (int y = 0; y < Height; ++y)
                {
                    for (int x = 0; x < Width; ++x)
                    {
                        // Samples each texel at its center in UV space: with Width 4, x = 0 gives
                        // u = 0.125 and x = 3 gives 0.875.
                        var u = (float)(x + 0.5f) / Width;
                        var v = (float)(y + 0.5f) / Height;
                        Pixels[x + y * Width] = Source.GetPixelBilinear(u, v);
                    }
                }
            }
        }

        public Color Sample(int x, int y)
        {
            x = MathUtils.ModCircular(x, Width);
            y = MathUtils.ModCircular(y, Height);
            return Pixels[x + y * Width];
        }

        public float SampleSingle(int x, int y)
        {
            x = MathUtils.ModCircular(x, Width);
            y = MathUtils.ModCircular(y, Height);
            // Returns only the red channel of the stored color.
            return Pixels[x + y * Width].r;
        }

        public float SampleSingleNoNeg(int x, int y)
        {
            // Wraps with the % operator: with Width 4, x = 5 gives 1 and x = 4 gives 0.
            x %= Width;
            y %= Height;
            return Pixels[x + y * Width].r;
        }
    }
}
