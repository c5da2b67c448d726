/*
 * Builds integer bitmasks from layer indices and holds two fixed uint mask values.
 */
namespace IXNOREN.Utils
{
    public static class RenderLayerMasks
    {
        public const uint Default = 1;
        public const uint Outline = 2;

        /// <summary>
        /// Sets bit n for each listed layer: Only(0, 3) gives 1 | 8 = 9, and no arguments give 0.
        /// C# uses only the low five bits of an int shift count, so layer 32 maps to bit 0.
        /// </summary>
        public static int Only(params int[] layers)
        {
            int bits = 0;
            for (int i = 0; i < layers.Length; i++)
            {
                bits |= 1 << layers[i];
            }

            return bits;
        }

        /// <summary>
        /// Complements the Only mask, so Except(0) sets every bit but bit 0, and Except() gives -1
        /// with all bits set.
        /// </summary>
        public static int Except(params int[] layers)
        {
            return ~Only(layers);
        }
    }
}
