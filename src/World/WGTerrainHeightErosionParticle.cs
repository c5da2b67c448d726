/*
 * Erodes terrain by simulating particles over a copy of the world heights, then lowers the world
 * heightmap from the resulting delta map. ParticleErosion works on LocalHeightmap and returns a
 * delta map along with its largest erosion and deposition. The delta map is smoothed with a 5x5
 * Gaussian blur split over 8 thread jobs and copied back in place. Only eroded cells change
 * Zone.HeightMap directly, and a debug texture of the delta is saved when the context asks for
 * debug output.
 */
using System;
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.World
{
    public sealed class WGTerrainHeightErosionParticle : WGTerrainHeightModuleBase
    {
        public int ParticleDensity = 100;

        public float ErosionRate = 0.5f;

        public float DepositionRate = 0.3f;

        public float IterationScale = 0.1f;

        public float Speed = 0.15f;

        public float Friction = 0.7f;

        public float MinimumY;

        public int MaxIterations = 100;

        public int ParticleBatchCount = 50;

        public int Resolution = 32;

        /// <summary>
        /// MaxChange and MaxCutOffModifier are not given to ParticleErosion; they only shape how
        /// the delta map lowers the world.
        /// </summary>
        public float MaxChange = 50f;

        public float MaxCutOffModifier = 0.35f;

        public override string Name => "Erosion (Particles)";

        public override void Generate()
        {
            CopyWorldToLocalHeightmap();

            ParticleErosion erosion = new ParticleErosion()
            {
                ParticleDensity = ParticleDensity,
                ErosionRate = ErosionRate,
                DepositionRate = DepositionRate,
                IterationScale = IterationScale,
                Speed = Speed,
                Friction = Friction,
                MinimumY = MinimumY,
                MaxIterations = MaxIterations,
                ParticleBatchCount = ParticleBatchCount,
                Resolution = Resolution,
            };

            Logger.Info($"Eroding local terrain ...");
            ErosionResult result = erosion.Erode(LocalHeightmap, Zone.MaximumTerrainHeight, Zone.MinimumTerrainHeight, Systems.Random);
            Logger.Info($"... Max Deposited: {result.MaxDeposited}, Max Eroded: {result.MaxEroded}");

            Logger.Info($"Blurring erosion delta map ...");
            GaussianBlur blur = new GaussianBlur(GaussianKernel.Standard5x5);

            const int Jobs = 8;
            Buffer.BlockCopy(blur.Process(result.DeltaMap, Jobs, Systems.Threads), 0, result.DeltaMap, 0, sizeof(float) * Zone.ZoneDimensions * Zone.ZoneDimensions);

            Logger.Info($"Applying delta map to world terrain ...");
            ApplyDeltaMapToWorld(result);

            if (Context.GenerateDegubOutputTextures)
            {
                DebugSaveOutErosionResult(result);
            }
        }

        public override void Apply() { }

        private void ApplyDeltaMapToWorld(ErosionResult result)
        {
            // modifier is MaxChange in heightmap units: MaxChange 50 over a height range of 500
            // gives 0.1. Deposits are ignored. For an eroded cell, the ratio of its delta to
            // MaxEroded times MaxCutOffModifier is clamped to 0..1, so a cell reaching that
            // cut-off drops by the full 0.1 and one at half of it drops by 0.05.
            float modifier = MaxChange / (Zone.MaximumTerrainHeight - Zone.MinimumTerrainHeight);
            for (int z = 0; z < Zone.ZoneDimensions; z++)
            {
                for (int x = 0; x < Zone.ZoneDimensions; x++)
                {
                    float delta = result.DeltaMap[x, z];
                    if (delta < 0f)
                    {
                        float mod = Mathf.Clamp01(delta / (result.MaxEroded * MaxCutOffModifier));
                        Zone.HeightMap[x, z] -= (modifier * mod);
                    }
                }
            }
        }

        private void DebugSaveOutErosionResult(ErosionResult result)
        {
            Texture2D erodeTexture = result.DeltaToTexture(MaxCutOffModifier);
            erodeTexture.DebugSavePng("ErosionParticleDelta", false);
        }
    }
}
