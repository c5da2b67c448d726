/*
 * Holds a square map of per-cell height changes from an erosion pass, where positive values are
 * net deposits and negative values are net erosion. CalculateMaxDeltas scans the map for its
 * extremes. DeltaToTexture uses those extremes to scale a green and red debug image, so the maxima
 * should be filled in before rendering.
 */
using UnityEngine;

namespace IXNOREN.World
{
    public sealed class ErosionResult
    {
        /// <summary>
        /// Indexed [x, z], and both dimensions take the same size.
        /// </summary>
        public float[,] DeltaMap;
        public float MaxDeposited;
        public float MaxEroded;

        public ErosionResult(int dimensions)
        {
            this.DeltaMap = new float[dimensions, dimensions];
        }

        /// <summary>
        /// The maxima start at zero and are compared against their current values, not reset, so
        /// MaxDeposited never drops below 0 and MaxEroded never rises above 0.
        /// </summary>
        public void CalculateMaxDeltas()
        {
            int dimensions = this.DeltaMap.GetLength(0);

            for (int z = 0; z < dimensions; z++)
            {
                for (int x = 0; x < dimensions; x++)
                {
                    this.MaxDeposited = Mathf.Max(this.MaxDeposited, this.DeltaMap[x, z]);
                    this.MaxEroded = Mathf.Min(this.MaxEroded, this.DeltaMap[x, z]);
                }
            }
        }

        public Texture2D DeltaToTexture(float maxCutOffModifier = 0.35f)
        {
            // These floors keep both divisors nonzero when the map has no deposits or no erosion.
            float deposit = Mathf.Max(this.MaxDeposited, 0.0001f);
            float erosion = Mathf.Min(this.MaxEroded, -0.0001f);

            int dimensions = this.DeltaMap.GetLength(0);
            var pixels = new Color[dimensions * dimensions];

            for (int z = 0; z < dimensions; z++)
            {
                for (int x = 0; x < dimensions; x++)
                {
                    float delta = this.DeltaMap[x, z];

                    if (delta > 0f)
                    {
                        // Full green is reached at a fraction of the peak deposit. For example,
                        // with deposit 2 and modifier 0.35 the cutoff is 0.7, so delta 0.35 gives
                        // t = 0.5.
                        float t = Mathf.Clamp01(delta / (deposit * maxCutOffModifier));
                        pixels[x + (z * dimensions)] = Color.Lerp(Color.black, Color.green, t);
                    }
                    else if (delta < 0f)
                    {
                        // Both delta and erosion are negative here, so the ratio stays positive.
                        float t = Mathf.Clamp01(delta / (erosion * maxCutOffModifier));
                        pixels[x + (z * dimensions)] = Color.Lerp(Color.black, Color.red, t);
                    }
                    else
                    {
                        // Cells with exactly zero change get dark grey so they differ from black,
                        // faint changes.
                        pixels[x + (z * dimensions)] = new Color(0.1f, 0.1f, 0.1f);
                    }
                }
            }

            var texture = new Texture2D(dimensions, dimensions);
            // Pixel index x + z * dimensions puts z on texture rows, in the row-major order
            // SetPixels expects.
            texture.SetPixels(pixels);
            texture.Apply();

            return texture;
        }
    }
}
