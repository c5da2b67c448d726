using System;
using UnityEngine;

namespace IXNOREN.Utils
{
    /// <summary>
    /// Fractal simplex noise. Each layer is 2D or 3D simplex noise in -1..1 over a gradient
    /// lattice shuffled from Seed, so the same seed and point always give the same value and
    /// different seeds give different fields. Setting Seed rebuilds the lattice; sampling only
    /// reads it, so one instance can be sampled from several threads. Not natively tileable.
    /// </summary>
    public sealed class SimplexNoise : Fbm
    {
        private const int PermutationSize = 256;

        // Skew and unskew factors between the simplex grid and the square/cubic grid.
        private static readonly float Skew2 = 0.5f * (Mathf.Sqrt(3f) - 1f);
        private static readonly float Unskew2 = (3f - Mathf.Sqrt(3f)) / 6f;
        private const float Skew3 = 1f / 3f;
        private const float Unskew3 = 1f / 6f;

        // The twelve edge midpoints of a cube; 2D uses their x and y.
        private static readonly int[,] Gradients =
        {
            { 1, 1, 0 }, { -1, 1, 0 }, { 1, -1, 0 }, { -1, -1, 0 },
            { 1, 0, 1 }, { -1, 0, 1 }, { 1, 0, -1 }, { -1, 0, -1 },
            { 0, 1, 1 }, { 0, -1, 1 }, { 0, 1, -1 }, { 0, -1, -1 }
        };

        /// <summary>
        /// 0..255 shuffled by Seed and repeated once, so an index plus a byte never runs off the
        /// end.
        /// </summary>
        private int[] Permutation;

        protected override bool UsesSeed => true;

        public override int Seed
        {
            get { return base.Seed; }
            set
            {
                base.Seed = value;
                Permutation = BuildPermutation(value);
            }
        }

        public SimplexNoise()
        {
            Permutation = BuildPermutation(base.Seed);
        }

        protected override float CalculateValue(float x, float y, float frequency, float amplitude, int octave)
        {
            return Sample(x, y);
        }

        protected override float CalculateValue(float x, float y, float z, float frequency, float amplitude, int octave)
        {
            return Sample(x, y, z);
        }

        private static int[] BuildPermutation(int seed)
        {
            int[] permutation = new int[PermutationSize * 2];
            System.Random rng = new System.Random(seed);

            for (int i = 0; i < PermutationSize; i++)
            {
                permutation[i] = i;
            }

            // Fisher-Yates shuffle.
            for (int i = PermutationSize - 1; i > 0; i--)
            {
                int j = rng.Next(i + 1);
                (permutation[i], permutation[j]) = (permutation[j], permutation[i]);
            }

            for (int i = 0; i < PermutationSize; i++)
            {
                permutation[i + PermutationSize] = permutation[i];
            }

            return permutation;
        }

        /// <summary>
        /// 2D simplex noise in about -1..1.
        /// </summary>
        private float Sample(float x, float y)
        {
            int[] perm = Permutation;

            // The simplex cell holding the point, and the point's offset from its first corner.
            float s = (x + y) * Skew2;
            int i = (int)MathF.Floor(x + s);
            int j = (int)MathF.Floor(y + s);
            float t = (i + j) * Unskew2;
            float x0 = x - (i - t);
            float y0 = y - (j - t);

            // The lower or upper triangle of the cell.
            int i1 = x0 > y0 ? 1 : 0;
            int j1 = 1 - i1;

            float x1 = x0 - i1 + Unskew2;
            float y1 = y0 - j1 + Unskew2;
            float x2 = x0 - 1f + 2f * Unskew2;
            float y2 = y0 - 1f + 2f * Unskew2;

            int ii = i & (PermutationSize - 1);
            int jj = j & (PermutationSize - 1);
            int g0 = perm[ii + perm[jj]] % 12;
            int g1 = perm[ii + i1 + perm[jj + j1]] % 12;
            int g2 = perm[ii + 1 + perm[jj + 1]] % 12;

            float n = Corner(g0, x0, y0) + Corner(g1, x1, y1) + Corner(g2, x2, y2);

            // Scales the sum into about -1..1.
            return 70f * n;
        }

        /// <summary>
        /// 3D simplex noise in about -1..1.
        /// </summary>
        private float Sample(float x, float y, float z)
        {
            int[] perm = Permutation;

            float s = (x + y + z) * Skew3;
            int i = (int)MathF.Floor(x + s);
            int j = (int)MathF.Floor(y + s);
            int k = (int)MathF.Floor(z + s);
            float t = (i + j + k) * Unskew3;
            float x0 = x - (i - t);
            float y0 = y - (j - t);
            float z0 = z - (k - t);

            // Which of the six tetrahedra of the cube holds the point, from the order of the
            // offsets.
            int i1, j1, k1, i2, j2, k2;
            if (x0 >= y0)
            {
                if (y0 >= z0)
                {
                    i1 = 1; j1 = 0; k1 = 0; i2 = 1; j2 = 1; k2 = 0;
                }
                else if (x0 >= z0)
                {
                    i1 = 1; j1 = 0; k1 = 0; i2 = 1; j2 = 0; k2 = 1;
                }
                else
                {
                    i1 = 0; j1 = 0; k1 = 1; i2 = 1; j2 = 0; k2 = 1;
                }
            }
            else
            {
                if (y0 < z0)
                {
                    i1 = 0; j1 = 0; k1 = 1; i2 = 0; j2 = 1; k2 = 1;
                }
                else if (x0 < z0)
                {
                    i1 = 0; j1 = 1; k1 = 0; i2 = 0; j2 = 1; k2 = 1;
                }
                else
                {
                    i1 = 0; j1 = 1; k1 = 0; i2 = 1; j2 = 1; k2 = 0;
                }
            }

            float x1 = x0 - i1 + Unskew3;
            float y1 = y0 - j1 + Unskew3;
            float z1 = z0 - k1 + Unskew3;
            float x2 = x0 - i2 + 2f * Unskew3;
            float y2 = y0 - j2 + 2f * Unskew3;
            float z2 = z0 - k2 + 2f * Unskew3;
            float x3 = x0 - 1f + 3f * Unskew3;
            float y3 = y0 - 1f + 3f * Unskew3;
            float z3 = z0 - 1f + 3f * Unskew3;

            int ii = i & (PermutationSize - 1);
            int jj = j & (PermutationSize - 1);
            int kk = k & (PermutationSize - 1);
            int g0 = perm[ii + perm[jj + perm[kk]]] % 12;
            int g1 = perm[ii + i1 + perm[jj + j1 + perm[kk + k1]]] % 12;
            int g2 = perm[ii + i2 + perm[jj + j2 + perm[kk + k2]]] % 12;
            int g3 = perm[ii + 1 + perm[jj + 1 + perm[kk + 1]]] % 12;

            float n = Corner(g0, x0, y0, z0) + Corner(g1, x1, y1, z1) + Corner(g2, x2, y2, z2) + Corner(g3, x3, y3, z3);

            // Scales the sum into about -1..1.
            return 32f * n;
        }

        /// <summary>
        /// A corner's contribution: its gradient dotted with the offset, faded to zero at a squared
        /// distance of 0.5.
        /// </summary>
        private static float Corner(int gradient, float x, float y)
        {
            float t = 0.5f - x * x - y * y;

            if (t < 0f)
            {
                return 0f;
            }

            t *= t;
            return t * t * (Gradients[gradient, 0] * x + Gradients[gradient, 1] * y);
        }

        private static float Corner(int gradient, float x, float y, float z)
        {
            float t = 0.6f - x * x - y * y - z * z;

            if (t < 0f)
            {
                return 0f;
            }

            t *= t;
            return t * t * (Gradients[gradient, 0] * x + Gradients[gradient, 1] * y + Gradients[gradient, 2] * z);
        }
    }
}
