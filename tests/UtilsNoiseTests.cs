/*
 * Generates values from simplex and Worley noise through NoiseEngine, from the pooled and
 * single-threaded diamond-square, and from the Hash functions. It checks that outputs repeat for
 * the same seed and point, change with the seed, stay in range, and agree between paths. Map cells
 * are compared against direct GetValue calls at the matching coordinates. The class builds a
 * ThreadPool of four in its constructor, and every generation that needs a pool uses it.
 */
using System;
using System.Linq;
using IXNOREN.Utils;
using UnityEngine;
using Xunit;
using ThreadPool = IXNOREN.Utils.ThreadPool;

namespace IXNOREN.Tests
{
    /// <summary>
    /// The noises the height modules sample: simplex and Worley through NoiseEngine, diamond-square
    /// on the pool as WGTerrainHeightDiamondSquare runs it, and the float hashes of HashNoise.
    /// </summary>
    public sealed class UtilsNoiseTests : EngineTest
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so each test gets its own pool.
        /// </summary>
        private readonly ThreadPool Threads = new ThreadPool(4);

        public UtilsNoiseTests()
        {
            Threads.Build();
        }

        private static SimplexNoise Simplex(int seed, int octaves = 4, float gain = 0.5f)
        {
            // As WGTerrainHeightSimplexModule configures it.
            return new SimplexNoise { Octaves = octaves, Frequency = 8f, Lacunarity = 2f, Gain = gain, Seed = seed };
        }

        [Fact]
        public void SimplexNoiseIsFixedBySeedAndPointAndVariesAcrossPointsAndSeeds()
        {
            const int steps = 64;
            const float step = 1f / steps;
            SimplexNoise noise = Simplex(42);
            // A 64 x 64 map from the origin, sampled at steps of 1/64.
            float[,] map = new NoiseEngine(noise).Generate(Threads, 4, 0f, 0f, step, step, steps);
            float[,] again = new NoiseEngine(Simplex(42)).Generate(Threads, 4, 0f, 0f, step, step, steps);
            float[,] other = new NoiseEngine(Simplex(43)).Generate(Threads, 4, 0f, 0f, step, step, steps);

            // The same seed and settings give maps that are identical cell for cell.
            Assert.Equal(map, again);
            Assert.Equal(noise.GetValue(17 * step, 40 * step), map[17, 40]);
            // More than 3686 of the 4096 values, that is 90%, must be distinct.
            Assert.True(map.Cast<float>().Distinct().Count() > steps * steps * 9 / 10);
            // Seed 43 must differ from seed 42 at more than 3686 of the 4096 cells. Here i % steps
            // is x and i / steps is z.
            Assert.True(Enumerable.Range(0, steps * steps).Count(i => map[i % steps, i / steps] != other[i % steps, i / steps]) > steps * steps * 9 / 10);
            Assert.Equal(noise.GetValue(0.3f, 0.7f, 0.1f), Simplex(42).GetValue(0.3f, 0.7f, 0.1f));
            Assert.NotEqual(noise.GetValue(0.3f, 0.7f, 0.1f), Simplex(43).GetValue(0.3f, 0.7f, 0.1f));

            // One layer at full weight leaves the raw simplex value, shifted from -1..1 into 0..1.
            SimplexNoise single = Simplex(7, octaves: 1, gain: 1f);
            float[] values2D = Enumerable.Range(0, 4000).Select(i => single.GetValue(i * 0.37f, i * 0.11f)).ToArray();
            float[] values3D = Enumerable.Range(0, 4000).Select(i => single.GetValue(i * 0.37f, i * 0.11f, i * 0.23f)).ToArray();
            foreach (float[] values in new[] { values2D, values3D })
            {
                Assert.All(values, v => Assert.InRange(v, 0f, 1f));
                // The values must reach below 0.2 and above 0.8, so the whole 0..1 range is used
                // rather than a narrow middle band.
                Assert.True(values.Min() < 0.2f && values.Max() > 0.8f, $"range {values.Min()}..{values.Max()}");
            }

            // In 3D, layers after the first at zero weight leave the first layer's value.
            Assert.Equal(single.GetValue(0.3f, 0.7f, 0.1f), Simplex(7, gain: 0f).GetValue(0.3f, 0.7f, 0.1f), 5);
        }

        [Fact]
        public void WorleyNoiseTiledByNoiseEngineRepeatsEveryUnit()
        {
            var worley = new WorleyNoise { Octaves = 2, Frequency = 4f };
            float[,] map = new NoiseEngine(worley) { Tileable = true }.Generate(Threads, 2, 0f, 0f, 1f, 1f, 32);

            Assert.True(worley.Tiled);
            Assert.Equal(worley.GetValue(5f / 32, 9f / 32), map[5, 9], 5);
            for (int i = 0; i < 50; i++)
            {
                float x = i * 0.0193f, y = i * 0.0377f;
                // With tiling on, the value repeats one unit over on each axis, checked to 2
                // decimals at 50 points.
                Assert.Equal(worley.GetValue(x, y), worley.GetValue(x + 1f, y), 2);
                Assert.Equal(worley.GetValue(x, y), worley.GetValue(x, y + 1f), 2);
            }

            // Untiled, the cells one unit away hold other feature points; the seed shifts the field.
            worley.Tiled = false;
            // At least one of 50 points must differ by more than 0.05 from the point one unit over
            // on x.
            Assert.Contains(Enumerable.Range(0, 50), i => Math.Abs(worley.GetValue(i * 0.02f, 0.5f) - worley.GetValue(i * 0.02f + 1f, 0.5f)) > 0.05f);
            var seeded = new WorleyNoise { Octaves = 2, Frequency = 4f, Seed = 7 };
            Assert.Contains(Enumerable.Range(0, 50), i => Math.Abs(worley.GetValue(i * 0.02f, 0.5f) - seeded.GetValue(i * 0.02f, 0.5f)) > 0.05f);
        }

        [Fact]
        public void DiamondSquareOnThePoolEqualsTheSingleThreadedOneAndKeepsItsSeedHeights()
        {
            var seeds = new Texture2D(5, 5);
            var random = new System.Random(3);
            // 5 x 5 seed heights, 2^2 + 1 wide, drawn from a fixed random source and stored in the
            // red channel.
            seeds.SetPixels(Enumerable.Range(0, 25).Select(_ => new Color((float)random.NextDouble(), 0f, 0f)).ToArray());

            // As WGTerrainHeightDiamondSquare sets it up, with a heightmap of 128.
            var gpu = new DiamondSquareGPU { Seed = 11, Dimensions = 129, Amplitude = 0.5f, Persistence = 0.5f };
            // Same seed and settings as the pooled version, so every cell can be compared exactly.
            var cpu = new DiamondSquare { Seed = 11, Dimensions = 129, Amplitude = 0.5f, Persistence = 0.5f };
            gpu.SetHeightSeedsFromTexture(seeds);
            cpu.SetHeightSeedsFromTexture(seeds);
            Assert.True(gpu.Generate(Threads));
            // The single-threaded version is given no pool.
            Assert.True(cpu.Generate(null));

            for (int z = 0; z < 129; z++)
            {
                for (int x = 0; x < 129; x++)
                {
                    // Across all 129 x 129 cells, the pooled grid must match the single-threaded
                    // one exactly and stay within 0..1.
                    Assert.Equal(cpu.GetValue(x, z), gpu.GetValueUnsafe(x, z));
                    Assert.InRange(gpu.GetValueUnsafe(x, z), 0f, 1f);
                }
            }

            // The seed texture's red channel sits on the coarse lattice, 32 points apart.
            Assert.Equal(seeds.GetPixel(3, 1).r, gpu.GetValueUnsafe(96, 32), 5);
            // Row 77 is not a multiple of 32, so it lies off the lattice rows, and more than 100
            // of its 129 values must be distinct.
            Assert.True(Enumerable.Range(0, 129).Select(x => gpu.GetValueUnsafe(x, 77)).Distinct().Count() > 100);
            // A different seed with the same seed heights must change cell (45, 77), which lies
            // off the lattice.
            var reseeded = new DiamondSquare { Seed = 12, Dimensions = 129 };
            reseeded.SetHeightSeedsFromTexture(seeds);
            reseeded.Generate(null);
            Assert.NotEqual(cpu.GetValue(45, 77), reseeded.GetValue(45, 77));

            // Grids and seed textures must be 2^n+1 wide.
            Assert.False(new DiamondSquareGPU { Dimensions = 128 }.Generate(Threads));
            // The grid is 129 wide, but the 4 x 4 seed texture is not 2^n + 1.
            var badSeeds = new DiamondSquare { Dimensions = 129 };
            badSeeds.SetHeightSeedsFromTexture(new Texture2D(4, 4));
            Assert.False(badSeeds.Generate(null));
            // Each of the two failures logs one error starting with "Diamond-square".
            Assert.Equal(2, Log.Messages.Count(m => m.StartsWith("Error: Diamond-square")));
        }

        [Fact]
        public void HashesGiveTheSameValueForTheSamePointAndSpreadOverZeroToOne()
        {
            // 1024 integer points on a 32 x 32 grid for each function, with Hash13 given a fixed
            // third coordinate.
            float[] hashes12 = Enumerable.Range(0, 1024).Select(i => Hash.Hash12(i % 32, i / 32)).ToArray();
            float[] hashes13 = Enumerable.Range(0, 1024).Select(i => Hash.Hash13(i % 32, i / 32, 5.5f)).ToArray();

            Assert.Equal(Hash.Hash12(3.25f, -7f), Hash.Hash12(3.25f, -7f));
            Assert.Equal(Hash.Hash13(3.25f, -7f, 2f), Hash.Hash13(3.25f, -7f, 2f));
            // Swapping the first two coordinates changes the result.
            Assert.NotEqual(Hash.Hash13(1f, 2f, 5f), Hash.Hash13(2f, 1f, 5f));
            foreach (float[] hashes in new[] { hashes12, hashes13 })
            {
                Assert.All(hashes, h => Assert.InRange(h, 0f, 1f));
                // More than 900 distinct values out of 1024 and a mean within 0.4..0.6 serve as a
                // rough check of spread over 0..1.
                Assert.True(hashes.Distinct().Count() > 900);
                Assert.InRange(hashes.Average(), 0.4f, 0.6f);
            }
        }
    }
}
