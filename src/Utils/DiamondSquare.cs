using System;
using UnityEngine;

namespace IXNOREN.Utils
{
    /// <summary>
    /// Diamond-square height noise on a square grid of Dimensions (2^n+1) points, values clamped
    /// to 0..1. Seed heights from a (2^m+1)-square texture's red channel are placed on the coarse
    /// lattice; without one the four corners get random heights. Each refinement pass sets the
    /// centre of every square (diamond step) and then the middle of every edge (square step) to
    /// the average of their neighbours plus a random offset of up to Amplitude, which shrinks by
    /// Persistence per pass. The offsets are hashed from Seed and the point, so a result never
    /// depends on the order points are filled in. Generate must run before GetValue.
    /// </summary>
    public class DiamondSquare : NoiseBase
    {
        public int Dimensions = 513;
        public float Amplitude = 0.5f;
        public float Persistence = 0.5f;

        /// <summary>
        /// Indexed [x, y]; null until Generate succeeds.
        /// </summary>
        protected float[,] Heights;

        private float[,] SeedHeights;

        public override bool RequiresPreGeneration => true;

        /// <summary>
        /// Copies the texture's red channel now, so Generate can run off the main thread. A null
        /// texture clears the seeds.
        /// </summary>
        public void SetHeightSeedsFromTexture(Texture2D texture)
        {
            SeedHeights = texture == null ? null : TextureUtils.TextureToFloatArray(texture);
        }

        /// <summary>
        /// Fills the grid. Fails, with an error logged, when Dimensions is not 2^n+1 or the seeds
        /// do not fit its lattice.
        /// </summary>
        public override bool Generate(ThreadPool threadPool)
        {
            if (!MathUtils.IsPowerOf2Plus1(Dimensions))
            {
                Logger.Error($"Diamond-square dimensions must be 2^n+1, not {Dimensions}.");
                return false;
            }

            int step = Dimensions - 1;
            float[,] heights = new float[Dimensions, Dimensions];

            if (SeedHeights != null)
            {
                int seedSize = SeedHeights.GetLength(0);

                if (seedSize != SeedHeights.GetLength(1) || !MathUtils.IsPowerOf2Plus1(seedSize) || seedSize > Dimensions)
                {
                    Logger.Error($"Diamond-square seed heights must be square, 2^n+1 and at most {Dimensions} wide, not {seedSize}x{SeedHeights.GetLength(1)}.");
                    return false;
                }

                step = (Dimensions - 1) / (seedSize - 1);

                for (int y = 0; y < seedSize; y++)
                {
                    for (int x = 0; x < seedSize; x++)
                    {
                        heights[x * step, y * step] = SeedHeights[x, y];
                    }
                }
            }
            else
            {
                int last = Dimensions - 1;
                heights[0, 0] = Random01(0, 0);
                heights[last, 0] = Random01(last, 0);
                heights[0, last] = Random01(0, last);
                heights[last, last] = Random01(last, last);
            }

            Heights = heights;
            float amplitude = Amplitude;

            for (; step > 1; step /= 2)
            {
                int currentStep = step;
                float currentAmplitude = amplitude;

                RunRows((Dimensions - 1) / step, row => DiamondRow(row, currentStep, currentAmplitude), threadPool);
                RunRows((Dimensions - 1) / (step / 2) + 1, row => SquareRow(row, currentStep, currentAmplitude), threadPool);

                amplitude *= Persistence;
            }

            for (int y = 0; y < Dimensions; y++)
            {
                for (int x = 0; x < Dimensions; x++)
                {
                    heights[x, y] = Mathf.Clamp01(heights[x, y]);
                }
            }

            return true;
        }

        /// <summary>
        /// Bilinear sample of the grid at (x, y), clamped to its edges.
        /// </summary>
        public override float GetValue(float x, float y)
        {
            float[,] heights = Heights;
            int last = heights.GetLength(0) - 1;

            x = Mathf.Clamp(x, 0f, last);
            y = Mathf.Clamp(y, 0f, last);
            int x0 = (int)x;
            int y0 = (int)y;
            int x1 = Math.Min(x0 + 1, last);
            int y1 = Math.Min(y0 + 1, last);

            return Interpolation.SampleBilinear(x, y, heights[x0, y0], heights[x1, y0], heights[x0, y1], heights[x1, y1]);
        }

        /// <summary>
        /// The grid is 2D, so z is ignored.
        /// </summary>
        public override float GetValue(float x, float y, float z)
        {
            return GetValue(x, y);
        }

        /// <summary>
        /// Runs row(0) .. row(rowCount - 1); the rows of one pass are independent of each other.
        /// This class runs them in order on the calling thread.
        /// </summary>
        protected virtual void RunRows(int rowCount, Action<int> row, ThreadPool threadPool)
        {
            for (int i = 0; i < rowCount; i++)
            {
                row(i);
            }
        }

        /// <summary>
        /// Diamond step for the squares of one row: each centre is the average of the square's four
        /// corners plus an offset.
        /// </summary>
        private void DiamondRow(int row, int step, float amplitude)
        {
            float[,] heights = Heights;
            int half = step / 2;
            int y = row * step + half;

            for (int x = half; x < Dimensions; x += step)
            {
                float average = (heights[x - half, y - half] + heights[x + half, y - half]
                    + heights[x - half, y + half] + heights[x + half, y + half]) * 0.25f;
                heights[x, y] = average + RandomSigned(x, y) * amplitude;
            }
        }

        /// <summary>
        /// Square step for one row of half-step spacing: each edge middle is the average of its
        /// neighbours half a step away (three on the grid's border) plus an offset.
        /// </summary>
        private void SquareRow(int row, int step, float amplitude)
        {
            float[,] heights = Heights;
            int half = step / 2;
            int y = row * half;
            int last = Dimensions - 1;

            for (int x = (row % 2 == 0) ? half : 0; x <= last; x += step)
            {
                float sum = 0f;
                int count = 0;

                if (x - half >= 0) { sum += heights[x - half, y]; count++; }
                if (x + half <= last) { sum += heights[x + half, y]; count++; }
                if (y - half >= 0) { sum += heights[x, y - half]; count++; }
                if (y + half <= last) { sum += heights[x, y + half]; count++; }

                heights[x, y] = sum / count + RandomSigned(x, y) * amplitude;
            }
        }

        /// <summary>
        /// A hash of Seed and the point in -1..1.
        /// </summary>
        private float RandomSigned(int x, int y)
        {
            return Random01(x, y) * 2f - 1f;
        }

        /// <summary>
        /// A hash of Seed and the point in 0..1.
        /// </summary>
        private float Random01(int x, int y)
        {
            unchecked
            {
                uint h = (uint)Seed * 0x9E3779B1u;
                h ^= (uint)x * 0x85EBCA77u;
                h = (h << 13) | (h >> 19);
                h ^= (uint)y * 0xC2B2AE3Du;
                h ^= h >> 16;
                h *= 0x7FEB352Du;
                h ^= h >> 15;
                h *= 0x846CA68Bu;
                h ^= h >> 16;
                return (h >> 8) / 16777216f;
            }
        }
    }
}
