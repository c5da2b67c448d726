using System;

namespace IXNOREN.Utils
{
    /// <summary>
    /// A square Gaussian weight matrix of odd Dimension whose weights sum to 1. The standard
    /// kernel uses binomial weights (1 4 6 4 1), which approximate a Gaussian. Apply
    /// takes the weighted sum around [x, y]; samples past the data's edge repeat the edge value.
    /// </summary>
    public sealed class GaussianKernel
    {
        public static readonly GaussianKernel Standard5x5 = Binomial(5);

        public int Dimension { get; }

        /// <summary>
        /// Row-major, Dimension x Dimension.
        /// </summary>
        private readonly float[] Weights;

        private GaussianKernel(int dimension, float[] weights)
        {
            Dimension = dimension;
            Weights = weights;
        }

        public float Apply(float[,] source, int x, int y, int width, int height)
        {
            return Convolve(source, x, y, width, height);
        }

        public float Apply3x3(float[,] source, int x, int y, int width, int height)
        {
            return Convolve(source, x, y, width, height);
        }

        public float Apply5x5(float[,] source, int x, int y, int width, int height)
        {
            return Convolve(source, x, y, width, height);
        }

        public float Apply7x7(float[,] source, int x, int y, int width, int height)
        {
            return Convolve(source, x, y, width, height);
        }

        private float Convolve(float[,] source, int x, int y, int width, int height)
        {
            int radius = Dimension / 2;
            float sum = 0f;
            int index = 0;

            for (int j = -radius; j <= radius; j++)
            {
                int sy = Math.Clamp(y + j, 0, height - 1);

                for (int i = -radius; i <= radius; i++)
                {
                    int sx = Math.Clamp(x + i, 0, width - 1);
                    sum += source[sx, sy] * Weights[index++];
                }
            }

            return sum;
        }

        /// <summary>
        /// The outer product of row dimension-1 of Pascal's triangle with itself, normalised.
        /// </summary>
        private static GaussianKernel Binomial(int dimension)
        {
            float[] row = new float[dimension];
            row[0] = 1f;

            for (int n = 1; n < dimension; n++)
            {
                for (int k = n; k > 0; k--)
                {
                    row[k] += row[k - 1];
                }
            }

            float rowSum = 0f;
            foreach (float value in row)
            {
                rowSum += value;
            }

            float[] weights = new float[dimension * dimension];
            for (int j = 0; j < dimension; j++)
            {
                for (int i = 0; i < dimension; i++)
                {
                    weights[j * dimension + i] = row[i] * row[j] / (rowSum * rowSum);
                }
            }

            return new GaussianKernel(dimension, weights);
        }
    }
}
