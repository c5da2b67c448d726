/*
 * Combines two configured noise sources into one grayscale preview. GenerateHeightmap builds a
 * thread pool sized from the primary visualizer's thread count. It asks both NoiseVisualizer
 * components for their generators and runs any pre-generation pass. It then wraps both generators
 * in a NoiseMixer inside a NoiseEngine that fills a square heightmap. The heightmap is copied into
 * a new texture that replaces the previous one on the RawImage. Texture size and thread count come
 * only from PrimaryNoise; SecondaryNoise supplies its generator and its step size.
 */
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;
using IXNOREN.Utils;

namespace IXNOREN.General.DevTools
{
    public sealed class NoiseMixVisualizer : MonoBehaviour
    {

        public RawImage TargetUiTexture;
        public NoiseVisualizer PrimaryNoise;
        public NoiseVisualizer SecondaryNoise;

        [Header("Multipliers")]
        public float Mix = 0.5f;
        public float Distortion = 0.0f;

        /// <summary>
        /// Owned by this component; destroyed and recreated on every GenerateHeightmap call.
        /// </summary>
        private Texture2D RenderTexture;
        /// <summary>
        /// Replaced on each call and shared by the pre-generation passes and the main mixed
        /// generation.
        /// </summary>
        private ThreadPool PrivateThreadPool;

        #region Visualize

        /// <summary>
        /// Needs both visualizers, because GenerateHeightmap reads settings and generators from
        /// each.
        /// </summary>
        private bool CanVisualize => PrimaryNoise != null && SecondaryNoise != null;

        private void Visualize()
        {
            GenerateHeightmap();
        }

        public float[,] GenerateHeightmap()
        {
            // Pool size is ThreadsPerDimension squared, e.g. 2 gives a pool of 4.
            PrivateThreadPool = new(PrimaryNoise.ThreadsPerDimension * PrimaryNoise.ThreadsPerDimension);
            if (!PrivateThreadPool.TryBuild())
            {
                Logger.Error("Failed to create Thread Pool for NoiseVisualizer");
                return null;
            }

            NoiseBase noiseA = PrimaryNoise.GetNoiseGenerator();
            NoiseBase noiseB = SecondaryNoise.GetNoiseGenerator();
            // A null generator, e.g. from a NoiseType of Unknown, returns before the existing
            // texture is touched.
            if (noiseA == null || noiseB == null) { return null; }

            if (RenderTexture != null)
            {
                Destroy(RenderTexture);
                RenderTexture = null;
            }

            // One color per sample of the primary's square; 512 gives 262144 entries.
            Color[] colors = new Color[PrimaryNoise.TextureDimension * PrimaryNoise.TextureDimension];

            Stopwatch timer = Stopwatch.StartNew();

            // Each source's pre-generation must succeed; the first failure returns null before any
            // mixing.
            if (noiseA.RequiresPreGeneration && !noiseA.Generate(PrivateThreadPool))
            {
                Logger.Error("Noise A pre-generation step failed.");
                return null;
            }

            if (noiseB.RequiresPreGeneration && !noiseB.Generate(PrivateThreadPool))
            {
                Logger.Error("Noise B pre-generation step failed.");
                return null;
            }

            timer.Stop();
            Logger.Info($"Noise pre-generation complete in {timer.ElapsedMilliseconds} ms.");

            timer = Stopwatch.StartNew();

            // The mixer receives each source's own SampleStepSize as its step modifier, plus this
            // component's Mix and Distortion.
            NoiseEngine noiseEngine = new(new NoiseMixer()
            {
                NoiseA = noiseA,
                NoiseB = noiseB,
                StepModifierA = PrimaryNoise.SampleStepSize,
                StepModifierB = SecondaryNoise.SampleStepSize,
                Distortion = Distortion,
                Mix = Mix
            });

            float[,] heightmap = Generate(noiseEngine);
            if (heightmap == null)
            {
                Logger.Error("Noise visualization failed. Generated noise is NULL.");
                return null;
            }

            for (int x = 0; x < PrimaryNoise.TextureDimension; x++)
            {
                for (int y = 0; y < PrimaryNoise.TextureDimension; y++)
                {
                    // The pixel at column y, row x takes heightmap[y, x]; with 512, x = 1 and y =
                    // 2 lands at index 514.
                    float value = heightmap[y, x];
                    colors[y + x * PrimaryNoise.TextureDimension] = new Color(value, value, value, 1.0f);
                }
            }

            timer.Stop();
            Logger.Info($"Noise populating complete in {timer.ElapsedMilliseconds} ms.");

            RenderTexture = new Texture2D(PrimaryNoise.TextureDimension, PrimaryNoise.TextureDimension);
            RenderTexture.SetPixels(0, 0, PrimaryNoise.TextureDimension, PrimaryNoise.TextureDimension, colors);
            RenderTexture.Apply();

            TargetUiTexture.texture = RenderTexture;

            return heightmap;
        }

        private float[,] Generate(NoiseEngine noiseEngine)
        {
            Logger.Info($"Generating mixed noise using {PrimaryNoise.NoiseType} and {SecondaryNoise.NoiseType} ...");

            System.DateTime timeBegin = System.DateTime.Now;
            // Samples from (0, 0) with a step of 1 on both axes, unlike NoiseVisualizer, which
            // passes its SampleStepSize here.
            float[,] heightmap = noiseEngine.Generate(PrivateThreadPool, PrimaryNoise.ThreadsPerDimension, 0.0f, 0.0f, 1.0f, 1.0f, PrimaryNoise.TextureDimension);
            System.DateTime timeEnd = System.DateTime.Now;

            Logger.Info($"... Done generating mixed noise with {PrimaryNoise.ThreadsPerDimension * PrimaryNoise.ThreadsPerDimension} threads ({(timeEnd - timeBegin).TotalMilliseconds} ms)");
            return heightmap;
        }

        #endregion
    }
}
