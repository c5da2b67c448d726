/*
 * Builds square or cubic grids of noise in two passes. First every cell is filled with tiled
 * Worley values. Then each cell is replaced by a lerp toward tiled Simplex noise, sampled at a
 * position shifted by that cell's own Worley value. The Simplex pass reads and overwrites the same
 * array and tracks the minimum and maximum, and those bounds drive the optional rescale to 0..1.
 * The threaded 3D overload splits the cube into 64 equal blocks run as jobs that share one array
 * and one pair of noise objects, then waits for the pool before combining each job's bounds.
 */
using System.Collections.Generic;
using UnityEngine;

namespace IXNOREN.Utils
{
    public static class SimplexWorley
    {
        //Generates simplex-worley noise with optional mix and distortion options.
        public static float[,] Generate2D(int dimensions, SimplexNoise simplex, WorleyNoise worley, int seed, float mix, float distortion, float simplexPeriod, bool normalized)
        {
            // Indexed [x, y]; the Worley pass fills it and the Simplex pass later rewrites it in
            // place.
            float[,] noise = new float[dimensions, dimensions];
            // Clamping keeps the lerp between its ends, so 0 leaves pure Worley and 1 gives pure
            // Simplex.
            mix = Mathf.Clamp01(mix);

            //Generate Worley 2D
            Generate2DWorley(worley, seed, dimensions, noise);

            //Generate Simplex 2D
            float minValue, maxValue;
            // Must follow the Worley pass, because each cell's displacement is read from the
            // Worley value still stored in that cell before it is overwritten.
            Generate2DSimplex(simplex, seed, dimensions, noise, mix, distortion, simplexPeriod, out minValue, out maxValue);

            //Normalize Values
            if (normalized)
            {
                Normalize2D(dimensions, noise, minValue, maxValue);
            }

            return noise;
        }
        private static void Generate2DWorley(WorleyNoise worley, int seed, int dimensions, float[,] noise)
        {
            // Seed and Tiled are set on the caller's object and stay set after the call returns;
            // Tiled routes WorleyNoise to its wrapped-cell path.
            worley.Seed = seed;
            worley.Tiled = true;

            // Samples run from 0 to (dimensions - 1) / dimensions on each axis; for example,
            // dimensions 4 gives 0, 0.25, 0.5 and 0.75, so 1 itself is never sampled.
            float increment = 1f / dimensions;
            for (int j = 0; j < dimensions; j++)
            {
                for (int i = 0; i < dimensions; i++)
                {
                    float x = increment * i;
                    float y = increment * j;
                    noise[i, j] = worley.GetValue(x, y);
                }
            }
        }
        private static void Generate2DSimplex(SimplexNoise simplex, int seed, int dimensions, float[,] noise, float mix, float distortion, float simplexPeriod, out float min, out float max)
        {
            // Because min starts at 1 and max at 0, the reported min is never above 1 and the
            // reported max never below 0, whatever values the cells hold.
            min = 1f;
            max = 0f;
            simplex.Seed = seed;
            for (int j = 0; j < dimensions; j++)
            {
                for (int i = 0; i < dimensions; i++)
                {                
                    // The same displacement goes on both axes, moving the sample point diagonally.
                    // Example: dimensions 64, i 10, j 20, Worley 0.5 and distortion 4 give
                    // displacement 2, so pX is 12/64 = 0.1875 and pY is 22/64 = 0.34375; with
                    // period 4, x is 0.75 and y is 1.375.
                    float displacement = noise[i, j] * distortion;
                    float pX = (i + displacement) / dimensions;
                    float pY = (j + displacement) / dimensions;
                    float x = pX * simplexPeriod;
                    float y = pY * simplexPeriod;
                    // The tile size equals the period, so the 0..1 grid positions scaled by the
                    // period span one full tile.
                    float sValue = GetSimplexValueTiled2D(simplex, x, y, simplexPeriod, simplexPeriod);
                    // Each cell depends only on its own Worley value, so overwriting it here
                    // leaves every other cell's input untouched.
                    noise[i, j] = Mathf.Lerp(noise[i, j], sValue, mix);
                    min = Mathf.Min(min, noise[i, j]);
                    max = Mathf.Max(max, noise[i, j]);
                }
            }
        }
        /// <summary>
        /// Blends four Simplex samples, three of them shifted back one tile width, one tile height,
        /// or both, using bilinear weights that sum to w·h, so dividing gives a weighted average.
        /// At x = 0 the second and fourth terms vanish, leaving (s(0,y)(h-y) + s(0,y-h)y)/h. At x =
        /// w the first and third vanish, and the others sample s(0,y) and s(0,y-h) with the same
        /// weights, so opposite edges match.
        /// </summary>
        private static float GetSimplexValueTiled2D(SimplexNoise simplex, float x, float y, float w, float h)
        {
            //Simplex noise is not natively tileable, so we need to mix 3 other noises to get this tiling effect
            return
              (//x0y0
              simplex.GetValue(x, y) * (w - x) * (h - y) +
              //x1y0
              simplex.GetValue(x - w, y) * x * (h - y) +
              //x0y1
              simplex.GetValue(x, y - h) * (w - x) * y +
              //x1y1
              simplex.GetValue(x - w, y - h) * x * y) / (w * h);
        }
        /// <summary>
        /// Maps min to 0 and max to 1 linearly; with min 0.2 and max 0.7, a cell at 0.45 becomes
        /// 0.25 × 2 = 0.5.
        /// </summary>
        private static void Normalize2D(int dimensions, float[,] noise, float min, float max)
        {
            float t = max - min;
            // A flat grid makes t zero, so invt becomes infinity and every cell becomes NaN, since
            // 0 times infinity is NaN.
            float invt = 1 / t;
            for (int j = 0; j < dimensions; j++)
            {
                for (int i = 0; i < dimensions; i++)
                {
                    noise[i, j] = (noise[i, j] - min) * invt;
                }
            }
        }

        //Generates simplex-worley noise with optional mix and distortion options.
        public static float[,,] Generate3D(int dimensions, SimplexNoise simplex, WorleyNoise worley, int seed, float mix, float distortion, float simplexPeriod, bool normalized)
        {
            // Indexed [x, y, z], with x varying fastest in the loops; the pass order is the same
            // as in the 2D version.
            float[,,] noise = new float[dimensions, dimensions, dimensions];
            mix = Mathf.Clamp01(mix);

            //Generate Worley 3D
            Generate3DWorley(worley, seed, dimensions, noise);

            //Generate Simplex 3D
            float minValue, maxValue;
            Generate3DSimplex(simplex, seed, dimensions, noise, mix, distortion, simplexPeriod, out minValue, out maxValue);

            //Normalize Values
            if (normalized)
            {
                Normalize3D(dimensions, noise, minValue, maxValue);
            }

            return noise;
        }
        private static void Generate3DWorley(WorleyNoise worley, int seed, int dimensions, float[,,] noise)
        {
            worley.Seed = seed;
            worley.Tiled = true;

            // Same sample spacing as the 2D Worley pass, now also along z.
            float increment = 1f / dimensions;
            for (int k = 0; k < dimensions; k++)
            {
                for (int j = 0; j < dimensions; j++)
                {
                    for (int i = 0; i < dimensions; i++)
                    {
                        float x = increment * i;
                        float y = increment * j;
                        float z = increment * k;
                        noise[i, j, k] = worley.GetValue(x, y, z);
                    }
                }
            }
        }
        private static void Generate3DSimplex(SimplexNoise simplex, int seed, int dimensions, float[,,] noise, float mix, float distortion, float simplexPeriod, out float min, out float max)
        {
            min = 1f;
            max = 0f;
            simplex.Seed = seed;
            for (int k = 0; k < dimensions; k++)
            {
                for (int j = 0; j < dimensions; j++)
                {
                    for (int i = 0; i < dimensions; i++)
                    {
                        // As in 2D, one displacement shifts all three axes equally, moving the
                        // sample along the main diagonal.
                        float displacement = noise[i, j, k] * distortion;
                        float pX = (i + displacement) / dimensions;
                        float pY = (j + displacement) / dimensions;
                        float pZ = (k + displacement) / dimensions;
                        float x = pX * simplexPeriod;
                        float y = pY * simplexPeriod;
                        float z = pZ * simplexPeriod;
                        float sValue = GetSimplexValueTiled3D(simplex, x, y, z, simplexPeriod, simplexPeriod, simplexPeriod);
                        noise[i, j, k] = Mathf.Lerp(noise[i, j, k], sValue, mix);
                        min = Mathf.Min(min, noise[i, j, k]);
                        max = Mathf.Max(max, noise[i, j, k]);
                    }
                }
            }
        }
        /// <summary>
        /// Trilinear form of the 2D tiling blend. Each of the eight samples is shifted back one
        /// tile on exactly the axes where its weight is the coordinate itself, and the weights sum
        /// to w·h·d, so the result is a weighted average that agrees across opposite faces.
        /// </summary>
        private static float GetSimplexValueTiled3D(SimplexNoise simplex, float x, float y, float z, float w, float h, float d)
        {
            // xW, yH and zD are the coordinates shifted back one tile; _w, _h and _d are the
            // distances to the far face, used as weights on the unshifted coordinates.
            float xW = x - w;
            float yH = y - h;
            float zD = z - d;
            float _w = w - x;
            float _h = h - y;
            float _d = d - z;

            float x0y0z0 = simplex.GetValue(x, y, z) * _w * _h * _d;
            float x1y0z0 = simplex.GetValue(xW, y, z) * x * _h * _d;
            float x0y1z0 = simplex.GetValue(x, yH, z) * _w * y * _d;
            float x0y0z1 = simplex.GetValue(x, y, zD) * _w * _h * z;
            float x1y1z0 = simplex.GetValue(xW, yH, z) * x * y * _d;
            float x1y0z1 = simplex.GetValue(xW, y, zD) * x * _h * z;
            float x0y1z1 = simplex.GetValue(x, yH, zD) * _w * y * z;
            float x1y1z1 = simplex.GetValue(xW, yH, zD) * x * y * z;

            var value =
              //x0y0z0
              x0y0z0 + 
              //x1y0z0
              x1y0z0 +
              //x0y1z0
              x0y1z0 +
              //x0y0z1
              x0y0z1 +
              //x1y1z0
              x1y1z0 +
              //x1y0z1
              x1y0z1 +
              //x0y1z1
              x0y1z1 +
              //x1y1z1
              x1y1z1;
            return value / (w * h * d);
        }
        private static void Normalize3D(int dimensions, float[,,] noise, float min, float max)
        {
            float t = max - min;
            // The zero-range case behaves as in Normalize2D: equal min and max give NaN cells.
            float invt = 1 / t;
            for (int k = 0; k < dimensions; k++)
            {
                for (int j = 0; j < dimensions; j++)
                {
                    for (int i = 0; i < dimensions; i++)
                    {
                        noise[i, j, k] = (noise[i, j, k] - min) * invt;
                    }
                }
            }
        }

        //Multithreaded 3D noise, split into chunks that are generated as separate jobs
        public static float[,,] Generate3D(int dimensions, SimplexNoise simplex, WorleyNoise worley, int seed, float mix, float distortion, float simplexPeriod, bool normalized, ThreadPool threads)
        {
            // Mix reaches the jobs as given; each job compares it against 0 and 1 to decide which
            // passes to run.
            float[,,] noise = new float[dimensions, dimensions, dimensions];
            // Set once here because every job shares these same two noise objects.
            worley.Seed = seed;
            worley.Tiled = true;
            simplex.Seed = seed;

            const int threadChunks = 4;
            const int totalJobs = threadChunks * threadChunks * threadChunks;

            // Each axis is split into 4 blocks of dimensions / 4 cells, so full coverage needs a
            // multiple of 4. For example, 66 gives 16-cell blocks over indices 0..63, and cells 64
            // and 65 keep their default 0.
            int localDimensions = dimensions / threadChunks;

            // Kept so each block's bounds can be read once the pool has finished.
            List<GenerateSimplexWorley3DJob> jobs = new List<GenerateSimplexWorley3DJob>(totalJobs);

            for (int z = 0; z < threadChunks; z++)
            {
                for (int y = 0; y < threadChunks; y++)
                {
                    for (int x = 0; x < threadChunks; x++)
                    {
                        // Example: dimensions 64 gives localDimensions 16, so the job at x 1, y 2,
                        // z 3 covers i 16..31, j 32..47 and k 48..63. Blocks do not overlap, so
                        // jobs write disjoint cells of the shared array.
                        GenerateSimplexWorley3DJob job = new GenerateSimplexWorley3DJob
                        {
                            Simplex = simplex,
                            Worley = worley,
                            TotalDimensions = dimensions,
                            LocalDimensions = localDimensions,
                            Mix = mix,
                            Distortion = distortion,
                            SimplexPeriod = simplexPeriod,
                            OffsetX = x * localDimensions,
                            OffsetY = y * localDimensions,
                            OffsetZ = z * localDimensions,
                            Noise = noise,
                        };
                        jobs.Add(job);
                        // Jobs are queued as they are built; nothing reads the array until the
                        // wait below.
                        threads.EnqueueJob(job);
                    }
                }
            }

            // Spins until Sync returns true; the job bounds and the array are read only after this
            // loop ends.
            do { } while (threads.Sync() == false);

            //Normalize Values
            if (normalized)
            {
                // Taking the min and max over the per-job bounds gives the bounds of every covered
                // cell, again starting from 1 and 0.
                float minValue = 1f;
                float maxValue = 0f;
                foreach (GenerateSimplexWorley3DJob job in jobs)
                {
                    minValue = Mathf.Min(minValue, job.MinValue);
                    maxValue = Mathf.Max(maxValue, job.MaxValue);
                }
                Normalize3D(dimensions, noise, minValue, maxValue);
            }

            return noise;
        }
        /// <summary>
        /// Handles one block of the threaded 3D build. It runs the Worley and Simplex passes over
        /// its own offset ranges on each axis, writes straight into the shared Noise array, and
        /// leaves the block's bounds in MinValue and MaxValue for the caller to combine.
        /// </summary>
        private sealed class GenerateSimplexWorley3DJob : JobBase
        {
            /// <summary>
            /// Shared with every other job; the caller sets Seed and Tiled before queueing.
            /// </summary>
            public SimplexNoise Simplex;
            public WorleyNoise Worley;
            public int TotalDimensions;
            /// <summary>
            /// Edge length of this job's block, while TotalDimensions is the full cube edge used to
            /// scale coordinates.
            /// </summary>
            public int LocalDimensions;
            public float Mix;
            public float Distortion;
            public float SimplexPeriod;
            public int OffsetX;
            public int OffsetY;
            public int OffsetZ;
            /// <summary>
            /// Shared output array; this job writes only cells inside its own block.
            /// </summary>
            public float[,,] Noise;
            public float MinValue;
            public float MaxValue;

            public override void Execute(System.Threading.CancellationToken cancellationToken)
            {
                // Reset on each run so the bounds cover only this execution, using the same 1 and
                // 0 starting values as the single-threaded pass.
                MinValue = 1;
                MaxValue = 0;
                // Each pass is skipped when it is not needed: Mix 0 leaves plain Worley, and
                // Mix 1 without distortion skips the Worley pass.
                if (Mix < 1f || Distortion != 0f)
                {
                    Generate3DWorley();
                }
                // When the Worley pass was skipped, the Simplex pass reads whatever the array
                // holds, which is 0 for a new array, and multiplies it by a zero distortion.
                if (Mix > 0f)
                {
                    Generate3DSimplex();
                }

            }

            private void Generate3DWorley()
            {
                // The Worley pass records the range only when the Simplex pass will not run, so
                // the range covers only final values.
                float increment = 1f / TotalDimensions;
                for (int k = OffsetZ; k < OffsetZ + LocalDimensions; k++)
                {
                    for (int j = OffsetY; j < OffsetY + LocalDimensions; j++)
                    {
                        for (int i = OffsetX; i < OffsetX + LocalDimensions; i++)
                        {
                            // Coordinates are scaled by the full cube size, so a block samples the
                            // same points that Generate3DWorley would at the same indices.
                            float x = increment * i;
                            float y = increment * j;
                            float z = increment * k;

                            Noise[i, j, k] = Worley.GetValue(x, y, z);
                            if (Mix <= 0f)
                                SetMinMax(Noise[i, j, k]);
                        }
                    }
                }
            }

            private void Generate3DSimplex()
            {
                for (int k = OffsetZ; k < OffsetZ + LocalDimensions; k++)
                {
                    for (int j = OffsetY; j < OffsetY + LocalDimensions; j++)
                    {
                        for (int i = OffsetX; i < OffsetX + LocalDimensions; i++)
                        {
                            // Displacement, scaling and mixing match Generate3DSimplex, so a cell
                            // gets the same value as in the single-threaded build given the same
                            // noise objects.
                            float displacement = Noise[i, j, k] * Distortion;
                            float pX = (i + displacement) / TotalDimensions;
                            float pY = (j + displacement) / TotalDimensions;
                            float pZ = (k + displacement) / TotalDimensions;
                            float x = pX * SimplexPeriod;
                            float y = pY * SimplexPeriod;
                            float z = pZ * SimplexPeriod;
                            float sValue = GetSimplexValueTiled3D(x, y, z, SimplexPeriod, SimplexPeriod, SimplexPeriod);
                            Noise[i, j, k] = Mathf.Lerp(Noise[i, j, k], sValue, Mix);
                            SetMinMax(Noise[i, j, k]);
                        }
                    }
                }
            }
            /// <summary>
            /// Same eight-sample blend as the static GetSimplexValueTiled3D, but it reads this
            /// job's Simplex field.
            /// </summary>
            private float GetSimplexValueTiled3D(float x, float y, float z, float w, float h, float d)
            {
                float xW = x - w;
                float yH = y - h;
                float zD = z - d;
                float _w = w - x;
                float _h = h - y;
                float _d = d - z;

                float x0y0z0 = Simplex.GetValue(x, y, z) * _w * _h * _d;
                float x1y0z0 = Simplex.GetValue(xW, y, z) * x * _h * _d;
                float x0y1z0 = Simplex.GetValue(x, yH, z) * _w * y * _d;
                float x0y0z1 = Simplex.GetValue(x, y, zD) * _w * _h * z;
                float x1y1z0 = Simplex.GetValue(xW, yH, z) * x * y * _d;
                float x1y0z1 = Simplex.GetValue(xW, y, zD) * x * _h * z;
                float x0y1z1 = Simplex.GetValue(x, yH, zD) * _w * y * z;
                float x1y1z1 = Simplex.GetValue(xW, yH, zD) * x * y * z;

                var value =
                  //x0y0z0
                  x0y0z0 +
                  //x1y0z0
                  x1y0z0 +
                  //x0y1z0
                  x0y1z0 +
                  //x0y0z1
                  x0y0z1 +
                  //x1y1z0
                  x1y1z0 +
                  //x1y0z1
                  x1y0z1 +
                  //x0y1z1
                  x0y1z1 +
                  //x1y1z1
                  x1y1z1;
                return value / (w * h * d);
            }
            /// <summary>
            /// Widens the block's bounds to include value.
            /// </summary>
            private void SetMinMax(float value)
            {
                MinValue = Mathf.Min(MinValue, value);
                MaxValue = Mathf.Max(MaxValue, value);
            }
        }
    }
}
