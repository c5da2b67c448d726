namespace IXNOREN.Utils
{
    /// <summary>
    /// Sine-free float hashes, after the scheme WorleyNoise.Hash33 uses: the input is scaled,
    /// folded into 0..1 with Fract, mixed by a dot product with itself and folded again. HashNM
    /// maps N floats to M values in 0..1; the same input always gives the same value.
    /// </summary>
    public static class Hash
    {
        private const float Scale = 0.1031f;
        private const float Offset = 19.19f;

        public static float Hash12(float x, float y)
        {
            // The point is widened to (x, y, x) and hashed as three components.
            return Hash13Scaled(MathUtils.Fract(x * Scale), MathUtils.Fract(y * Scale), MathUtils.Fract(x * Scale));
        }

        public static float Hash13(float x, float y, float z)
        {
            return Hash13Scaled(MathUtils.Fract(x * Scale), MathUtils.Fract(y * Scale), MathUtils.Fract(z * Scale));
        }

        /// <summary>
        /// Adds dot(p, p.zyx + Offset) to each component, then folds (x + y) * z. (With p.yzx the
        /// dot is symmetric, so (a, b, c) and (b, a, c) would hash alike.)
        /// </summary>
        private static float Hash13Scaled(float x, float y, float z)
        {
            float dot = x * (z + Offset) + y * (y + Offset) + z * (x + Offset);
            x += dot;
            y += dot;
            z += dot;
            return MathUtils.Fract((x + y) * z);
        }
    }
}
