namespace IXNOREN.Utils
{
    /// <summary>
    /// Float and signed draws from System.Random, so game code can share one seeded generator.
    /// </summary>
    public static class SystemRandomExtensions
    {
        /// <summary>
        /// 0 (inclusive) to 1 (exclusive).
        /// </summary>
        public static float NextFloat(this System.Random rng)
        {
            return (float)rng.NextDouble();
        }

        /// <summary>
        /// -1 (inclusive) to 1 (exclusive).
        /// </summary>
        public static float NextFloatSigned(this System.Random rng)
        {
            return (float)rng.NextDoubleSigned();
        }

        /// <summary>
        /// -1 (inclusive) to 1 (exclusive).
        /// </summary>
        public static double NextDoubleSigned(this System.Random rng)
        {
            return rng.NextDouble() * 2.0 - 1.0;
        }

        /// <summary>
        /// An integer from min to max, both included.
        /// </summary>
        public static int NextInclusiveRange(this System.Random rng, int min, int max)
        {
            return rng.Next(min, max + 1);
        }

        /// <summary>
        /// A float from min to max; max itself is reached only by rounding.
        /// </summary>
        public static float NextInclusiveRange(this System.Random rng, float min, float max)
        {
            return min + (float)rng.NextDouble() * (max - min);
        }
    }
}
