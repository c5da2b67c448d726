/*
 * Produces Fbm layer values by sampling a texture at the four integer points around (x, y). It
 * blends them with a smooth cubic or quintic weight on the fractional part, then rescales the
 * result. The 3D form ignores z, and the Texture property wraps the assigned texture in the
 * TextureData that the sampling reads.
 */
using UnityEngine;

namespace IXNOREN.Utils
{
    //Texture noise using bicubic or biquintic sampling
    public sealed class TextureNoise : Fbm
    {
        private TextureData TextureData;
        public PolynomialType Polynomial;

        protected override bool UsesSeed => false;

        public Texture2D Texture
        {
            // Returns null until a texture has been assigned.
            get { return TextureData?.Source; }
            set { TextureData = new TextureData(value, true); }
        }

        public enum PolynomialType
        {
            Cubic,
            Quintic
        }

        protected override float CalculateValue(float x, float y, float frequency, float amplitude, int octave)
        {
            float u_x, u_y;
            GetU(x, y, out u_x, out u_y);
            // Flooring rather than casting keeps negative coordinates in the cell to their left:
            // -0.5 gives -1.
            int ix = (int)Mathf.Floor(x);
            int iy = (int)Mathf.Floor(y);
            float f11 = TextureData.SampleSingle(ix, iy);
            float f10 = TextureData.SampleSingle(ix + 1, iy);
            float f01 = TextureData.SampleSingle(ix, iy + 1);
            float f00 = TextureData.SampleSingle(ix + 1, iy + 1);

            // Bilinear blend of the four samples with the u weights, then times 2 minus 1, so a
            // blend of 0.5 gives 0 and a blend of 1 gives 1.
            return (f11 + (f10 - f11) * u_x + (f01 - f11) * u_y +
                (f11 - f10 - f01 + f00) * u_x * u_y) * 2 - 1;
        }
        private void GetU(float x, float y, out float u_x, out float u_y)
        {
            float fx = MathUtils.Fract(x);
            float fy = MathUtils.Fract(y);
            switch (Polynomial)
            {
                case PolynomialType.Cubic:
                    // Example with fx 0.25: the cubic weight is 0.15625 and the quintic weight is
                    // about 0.1035; both curves run from 0 at 0 to 1 at 1.
                    u_x = fx * fx * (3 - 2 * fx);
                    u_y = fy * fy * (3 - 2 * fy);
                    return;
                // Any enum value that is not Cubic uses the quintic weight.
                default:
                case PolynomialType.Quintic:
                    u_x = fx * fx * fx * (fx * (fx * 6 - 15) + 10);
                    u_y = fy * fy * fy * (fy * (fy * 6 - 15) + 10);
                    return;
            }
        }
        protected override float CalculateValue(float x, float y, float z, float frequency, float amplitude, int octave)
        {
            return CalculateValue(x, y, frequency, amplitude, octave);
        }
    }
}
