/*
 * Calls the utility helpers directly, without starting the game. The helpers cover layer masks,
 * cell and wrap math, conversions between float arrays and textures, PNG save and load, weighted
 * random picks, and the double-buffered queue. Each assertion compares a result with a hand-worked
 * value, and the comments on the calls trace that arithmetic. The texture round trip uses a
 * ThreadPool built inside the test.
 */
using System;
using System.IO;
using System.Linq;
using IXNOREN.Utils;
using UnityEngine;
using Xunit;
using ThreadPool = IXNOREN.Utils.ThreadPool;

namespace IXNOREN.Tests
{
    /// <summary>
    /// The small helpers the jobs lean on: layer masks, the index and angle math, textures as
    /// float maps and PNG files, weighted picks and the double-buffered command queue.
    /// </summary>
    public sealed class UtilsHelpersTests : EngineTest
    {
        [Fact]
        public void LayerMasksOnlySetsTheLayerBitsAndExceptAllButThem()
        {
            // Each layer number becomes one set bit, so 7 and 13 give 128 | 8192.
            Assert.Equal((1 << 7) | (1 << 13), LayerMasks.Only(7, 13));
            Assert.Equal(0, LayerMasks.Only());
            // Except with no layers clears nothing, so it equals All.
            Assert.Equal(LayerMasks.All, LayerMasks.Except());
            int exceptPlayerVolume = LayerMasks.Except(LayerMasks.Player, LayerMasks.Volume);
            // The expected value takes Player and Volume to be layers 8 and 6, with every other
            // bit set.
            Assert.Equal(~((1 << 8) | (1 << 6)), exceptPlayerVolume);
            Assert.Equal(0, exceptPlayerVolume & LayerMasks.Only(LayerMasks.Player));
            // Converting to a Unity LayerMask keeps the same bit value.
            Assert.Equal(LayerMasks.Only(LayerMasks.Water), LayerMasks.Only(LayerMasks.Water).ToLayerMask().value);
        }

        [Fact]
        public void CellAndWrapHelpersKeepIndicesInRange()
        {
            // The database commands file a position under a segment of 256 in a world of 4x4.
            Assert.Equal(0, MathUtils.GetCell(-3f, 256, 4));
            // The cell is the position divided by 256, floored and clamped to 0..3. So 255.9 gives
            // 0, 256 gives 1, and -3 clamps up to 0.
            Assert.Equal(0, MathUtils.GetCell(255.9f, 256, 4));
            Assert.Equal(1, MathUtils.GetCell(256f, 256, 4));
            // 1024 / 256 is 4, one past the last cell, so it clamps to 3, as 5000 does.
            Assert.Equal(3, MathUtils.GetCell(1024f, 256, 4));
            Assert.Equal(3, MathUtils.GetCell(5000f, 256, 4));

            // The menu screens wrap both ways; the weather grid rounds down below zero too.
            Assert.Equal(3, MathUtils.ModCircular(-1, 4));
            // 4 wraps to 0, and -1 wraps to 3, where C#'s % operator would give -1.
            Assert.Equal(0, MathUtils.ModCircular(4, 4));
            // Rounds toward negative infinity to a multiple of 4, so -5 goes to -8 rather than -4,
            // and 7 goes to 4.
            Assert.Equal(-8, MathUtils.RoundDownToNearestSigned(-5, 4));
            Assert.Equal(4, MathUtils.RoundDownToNearestSigned(7, 4));
            // Applied per component: -1 wraps to 3, 4.5 to 0.5, and 8 to 0.
            Assert.Equal(new Vector3(3f, 0.5f, 0f), MathUtils.Mod(new Vector3(-1f, 4.5f, 8f), 4f));

            // The boat reads euler angles of 0..360 as -180..180.
            Assert.Equal(-10f, 350f.WrapAngle(), 4);
            // -270 is raised by 360 to 90, and 765 is lowered by 720 to 45. Likewise 350 becomes
            // -10.
            Assert.Equal(90f, MathUtils.WrapAngle(-270f), 4);
            Assert.Equal(45f, MathUtils.WrapAngle(765f), 4);
            // Squared distances with no square root. (1, 2) to (4, 6) gives 9 + 16 = 25, and (1,
            // 2, 3) to (4, 6, 7) gives 9 + 16 + 16 = 41.
            Assert.Equal(25f, MathUtils.DistanceSq(1f, 2f, 4f, 6f));
            Assert.Equal(41f, MathUtils.DistanceSq(1f, 2f, 3f, 4f, 6f, 7f));
            // 129 is 2^7 + 1, but 128 is not of the form 2^n + 1.
            Assert.True(MathUtils.IsPowerOf2Plus1(129) && !MathUtils.IsPowerOf2Plus1(128));
        }

        [Fact]
        public void HeightmapsSurviveTheTextureRoundTrips()
        {
            // 64 x 32 rather than square, so a swap of width and height would show up.
            var heights = new float[64, 32];
            for (int z = 0; z < 32; z++)
            {
                for (int x = 0; x < 64; x++)
                {
                    // Each cell gets its own value, growing at different rates along x and z, so a
                    // transposed or shifted read fails the comparison.
                    heights[x, z] = x * 0.013f + z * 0.0007f;
                }
            }

            // WGSyncHeightmaps: CPU to GPU, then back on the pool or, in ScaleAndBlendHeights, inline.
            Texture2D texture = heights.FloatArrayToRFloatTexture();
            var threads = new ThreadPool(4);
            // Build is called before the pool is handed to the fill.
            threads.Build();
            var pooled = new float[64, 32];
            var inline = new float[64, 32];
            texture.FillFloatArrayFromRFloatTexture(pooled, threads);
            TextureUtils.FillFloatArrayFromRFloatTexture(texture, inline);

            // Array dimension 0 becomes the texture width and dimension 1 the height.
            Assert.Equal((64, 32), (texture.width, texture.height));
            Assert.Equal(heights, pooled);
            Assert.Equal(heights, inline);
            // A second path goes through FloatArrayToTexture with RFloat and back through
            // TextureToFloatArray, and it must give the same exact values.
            Assert.Equal(heights, TextureUtils.TextureToFloatArray(heights.FloatArrayToTexture(TextureFormat.RFloat)));
        }

        [Fact]
        public void PngSavedUnderAPathOrSlashedNameLoadsBackWithItsPixels()
        {
            var texture = new Texture2D(3, 2);
            // Six distinct colours with alpha below 255, so alpha and channel order are both
            // checked. Comparing as Color32 bytes keeps the check exact.
            Color32[] pixels = Enumerable.Range(0, 6).Select(i => new Color32((byte)(i * 40), (byte)(255 - i), 7, (byte)(100 + i))).ToArray();
            texture.SetPixels(pixels.Select(p => (Color)p).ToArray());

            // SaveableTexture2D gives a path without its ".png"; the icon generators a folder and a name.
            string path = Path.Combine(DataPath, "Scene", "Heights");
            // The path has no extension, and the file is expected with .png appended.
            TextureUtils.SavePng(texture, path);
            texture.SavePng(DataPath, "Icons/Sword");

            Assert.True(File.Exists(path + ".png"));
            // A slash in the name is replaced by an underscore, and LoadPng with the same folder
            // and name finds the file.
            Assert.True(File.Exists(Path.Combine(DataPath, "Icons_Sword.png")));
            foreach (Texture2D loaded in new[] { TextureUtils.LoadPng(path), TextureUtils.LoadPng(DataPath, "Icons/Sword") })
            {
                Assert.Equal((3, 2), (loaded.width, loaded.height));
                Assert.Equal(pixels, loaded.GetPixels().Select(p => (Color32)p));
            }

            // A missing file and a file that is not PNG data both load as null rather than
            // throwing.
            Assert.Null(TextureUtils.LoadPng(DataPath, "Missing"));
            File.WriteAllText(Path.Combine(DataPath, "Broken.png"), "not a png");
            Assert.Null(TextureUtils.LoadPng(DataPath, "Broken"));
        }

        [Fact]
        public void WeightedArrayPicksInProportionToWeightAndNothingForTheZeroWeight()
        {
            // As the spawn groups build it: a weight per entry and a chance of spawning nothing.
            var spawns = new[] { ("Wolf", 1), ("Deer", 3), ("Ghost", 0), ("Broken", -2) };
            // The last argument, 4, is the weight of picking nothing. Zero and negative weights
            // add nothing, so the total is 1 + 3 + 4 = 8.
            var weighted = new WeightedArray<string>(spawns.Select(s => s.Item1), id => spawns.First(s => s.Item1 == id).Item2, 4);
            // A fixed seed makes the counts repeatable.
            var rng = new System.Random(21);
            // A null result from GetRandomItem is the empty pick and is counted as "nothing".
            var picks = Enumerable.Range(0, 80000).Select(_ => weighted.GetRandomItem(rng) ?? "nothing").GroupBy(p => p).ToDictionary(g => g.Key, g => g.Count());

            Assert.Equal(8, weighted.TotalWeight);
            Assert.Equal(new[] { "Deer", "Wolf", "nothing" }, picks.Keys.OrderBy(k => k, StringComparer.Ordinal));
            // The expected counts are 80000 times 1/8, 3/8 and 4/8, which is 10000, 30000 and
            // 40000, each allowed 1000 either way.
            Assert.InRange(picks["Wolf"], 9000, 11000);
            Assert.InRange(picks["Deer"], 29000, 31000);
            Assert.InRange(picks["nothing"], 39000, 41000);
            // A null item source builds an empty array, and picking from it gives null.
            Assert.Null(new WeightedArray<string>(null, _ => 1).GetRandomItem(rng));
        }

        [Fact]
        public void BufferedQueueHandsTheFilledFrontToTheBackOnEachSwap()
        {
            // DatabaseCommandPool: the game thread fills the front, a job drains the swapped-out back.
            var queue = new ConcurrentBufferedQueue<int>();
            // Swapping the empty queue first shows that the front filled after a swap is what the
            // next swap moves to the back.
            queue.SwapBuffers();
            queue.FrontBuffer.Enqueue(1);
            queue.FrontBuffer.Enqueue(2);
            queue.SwapBuffers();
            queue.FrontBuffer.Enqueue(3);

            // After the swap the two buffers are distinct objects. 1 and 2 have moved to the back,
            // and 3 went into the new front.
            Assert.NotSame(queue.FrontBuffer, queue.BackBuffer);
            Assert.Equal(new[] { 1, 2 }, queue.BackBuffer);
            Assert.Equal(new[] { 3 }, queue.FrontBuffer);
            // The back is cleared before the next swap, so the front after that swap starts empty
            // while 3 moves to the back.
            queue.BackBuffer.Clear();
            queue.SwapBuffers();
            Assert.Equal(new[] { 3 }, queue.BackBuffer);
            Assert.Empty(queue.FrontBuffer);
        }
    }
}
