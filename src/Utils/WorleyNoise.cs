/*
 * Computes cellular noise as the distance from a point to the nearest pseudo-random feature point
 * among the 27 cells around it. It runs either unbounded or tiled by wrapping cell indices at a
 * period. 2D calls reuse the 3D path with z set to 0, and Hash33 places each cell's feature point
 * from the cell coordinate alone.
 */
using UnityEngine;

namespace IXNOREN.Utils
{
    public sealed class WorleyNoise : Fbm
    {
        public bool Invert;

        protected override bool UsesSeed => false;
        public override bool NativelyTileable => true;

        protected override float CalculateValue(float x, float y, float frequency, float amplitude, int octave)
        {
            return CalculateValue(x, y, 0, frequency, amplitude, octave);
        }
        protected override float CalculateValue(float x, float y, float z, float frequency, float amplitude, int octave)
        {
            // Tiled mode passes the frequency through as the period of the wrap.
            if (Tiled)
                return CalculateValueTiled(x, y, z, frequency);
            else
                return CalculateValueStandard(x, y, z);
        }

        private float CalculateValueStandard(float x, float y, float z)
        {
            Vector3 p = new Vector3(Mathf.Floor(x), Mathf.Floor(y), Mathf.Floor(z));
            Vector3 f = new Vector3(MathUtils.Fract(x), MathUtils.Fract(y), MathUtils.Fract(z));
            Vector3 lattice = Vector3.zero;
            Vector3 distance = Vector3.zero;
            // Squared distances start at 1, so the result never exceeds 1 even when no feature
            // point lies closer.
            float smallestDistance = 1;

            for (int k = -1; k <= 1; k++)
            {
                for (int j = -1; j <= 1; j++)
                {
                    for (int i = -1; i <= 1; i++)
                    {
                        lattice.Set(i, j, k);
                        distance = lattice - f + Hash33(p + lattice);
                        smallestDistance = Mathf.Min(smallestDistance, Vector3.Dot(distance, distance));
                    }
                }
            }
            // Standard mode returns the true distance and Invert negates it, while the tiled mode
            // keeps the squared distance and inverts it as 1 minus that value.
            smallestDistance = Mathf.Sqrt(smallestDistance);
            return Invert ? -smallestDistance : smallestDistance;
        }
        private float CalculateValueTiled(float x, float y, float z, float period)
        {
            Vector3 p = new Vector3(Mathf.Floor(x), Mathf.Floor(y), Mathf.Floor(z));
            Vector3 f = new Vector3(MathUtils.Fract(x), MathUtils.Fract(y), MathUtils.Fract(z));
            Vector3 lattice = Vector3.zero;
            Vector3 distance = Vector3.zero;
            float smallestDistance = 1;

            for (int k = -1; k <= 1; k++)
            {
                for (int j = -1; j <= 1; j++)
                {
                    for (int i = -1; i <= 1; i++)
                    {
                        lattice.Set(i, j, k);
                        // Cell indices are wrapped by the period before hashing, so cells a period
                        // apart share a feature point and the pattern repeats. The unwrapped
                        // lattice offset keeps the vector measured relative to the sample.
                        distance = lattice + Hash33(MathUtils.Mod(p + lattice, period));
                        distance = f - distance;
                        smallestDistance = Mathf.Min(smallestDistance, Vector3.Dot(distance, distance));
                    }
                }
            }
            return Invert ? 1 - smallestDistance : smallestDistance;
        }
        /// <summary>
        /// Deterministic: the same cell always yields the same offset, and no seed enters it, which
        /// is consistent with UsesSeed being false.
        /// </summary>
        private Vector3 Hash33(Vector3 v)
        {
            float xx = MathUtils.Fract(v.x * 0.1031f);
            float yy = MathUtils.Fract(v.y * 0.1030f);
            float zz = MathUtils.Fract(v.z * 0.0973f);
            float dot3 = yy + 19.19f;
            float dot1 = xx + 19.19f;
            float dot2 = zz + 19.19f;
            float dot = xx * dot3 + yy * dot1 + zz * dot2;
            xx += dot;
            yy += dot;
            zz += dot;
            float u = MathUtils.Fract((xx + yy) * zz);
            float v0 = MathUtils.Fract((xx + xx) * yy);
            float w = MathUtils.Fract((yy + xx) * xx);
            return new Vector3(u, v0, w);
        }
    }
}
