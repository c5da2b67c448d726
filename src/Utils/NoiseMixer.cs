/*
 * Blends two noise sources, using the first to warp where the second is sampled. Each source's
 * coordinates are scaled by its own step modifier before sampling.
 */
using System;
using Random = System.Random;

namespace IXNOREN.Utils
{
    using UnityEngine;

    public sealed class NoiseMixer : NoiseBase
    {
        public NoiseBase NoiseA;
        public NoiseBase NoiseB;
        public float Distortion;
        public float StepModifierA = 1;
        public float StepModifierB = 1;
        public float Mix;

        public override float GetValue(float x, float y)
        {
            float noiseA                                        = NoiseA.GetValue(x * StepModifierA, y * StepModifierA);
            // NoiseA's value times Distortion becomes one offset added to every axis. For example,
            // noiseA 0.4 with Distortion 2 moves the NoiseB sample point by 0.8 on each axis.
            var dx                                              = noiseA * Distortion;
            float noiseB                                        = NoiseB.GetValue((x + dx) * StepModifierB, (y + dx) * StepModifierB);

            // Mix 0, the field's default, returns noiseA alone, 1 returns noiseB, and 0.5 returns
            // their average.
            return Mathf.Lerp(noiseA, noiseB, Mix);
        }

        public override float GetValue(float x, float y, float z)
        {
            float noiseA                                        = NoiseA.GetValue(x * StepModifierA, y * StepModifierA, z * StepModifierA);
            var dx                                              = noiseA * Distortion;
            float noiseB                                        = NoiseB.GetValue((x + dx) * StepModifierB, (y + dx) * StepModifierB, (z + dx) * StepModifierB);

            return Mathf.Lerp(noiseA, noiseB, Mix);
        }
    }
}
