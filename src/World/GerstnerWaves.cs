/*
 * Computes a water surface height at a world point (x, z) by averaging up to five layers, each a
 * sum of four time-shifted sines built from fixed direction, frequency and amplitude tables, then
 * fading the result by terrain height. SampleWaves builds the frequency and phase vectors for each
 * call and calls SampleWave once per layer, raising the frequency between layers.
 */
using System.Linq;
using UnityEngine;
using IXNOREN.Utils;
using static IXNOREN.Utils.MathUtils;
using static IXNOREN.Utils.UnityEngineVector4Extensions;

namespace IXNOREN.World {
    /// <summary>
    /// Implementation of Gerstner Waves.
    /// </summary>
    public static class GerstnerWaves {

        #region Constants
        private const int MaxWaveCount = 5;

        private const float MinWaveDistance = 0.985f;
        private const float MaxWaveDistance = 1f;

        private const float WaveYFallOffStart = -10f;
        #endregion

        private static readonly Vector4 Amplitude = new Vector4(0.3f, 0.35f, 0.25f, 0.25f);
        private static readonly Vector4 Frequency = new Vector4(1.3f, 1.35f, 1.25f, 1.25f);
        private static readonly Vector4 Speed = new Vector4(1.2f, 1.375f, 1.1f, 1.0f);
        private static readonly Vector4 DirectionAB = new Vector4(0.3f, 0.85f, 0.85f, 0.25f);
        private static readonly Vector4 DirectionCD = new Vector4(0.1f, 0.9f, -0.5f, -0.5f);
        private static readonly Vector4 Steepness = new Vector4(12f, 12f, 12f, 12f);
      
        public static float SampleWaves(float x, float z, float waveSpeed, float waveMaxHeight, float waveDistance,
            Vector4 waveDirection, int waveCount, float terrainY) {

            // A zero count returns flat water and also keeps the division by waveCount below from
            // dividing by zero.
            if (waveCount == 0) {
                return 0f;
            }

            waveCount = Mathf.Min(waveCount, MaxWaveCount);

            Vector4 amplitude = Amplitude;
            // Lerp clamps waveDistance to [0, 1]. At 0 the scale is (1 - 0.985) * 3 = 0.045, so
            // the first component is 1.3 * 0.045 = 0.0585. At 1 every frequency is 0.
            var freq = Frequency * (1f - Mathf.Lerp(MinWaveDistance, MaxWaveDistance, waveDistance)) * 3f;
            var speed = Speed * (waveSpeed * Time.time);

            var directionAB = DirectionAB.Multiply(waveDirection);
            var directionCD = DirectionCD.Multiply(waveDirection);

            float y = 0;

            for (int i = 0; i < waveCount; i++) {
                var increaseFrequency = 1f + (float)i / waveCount;
                // Frequency compounds across iterations: with three layers the factors 1, 1.333
                // and 1.667 give cumulative scales of 1, 1.333 and 2.222.
                freq *= increaseFrequency;
                y += SampleWave(x, z, amplitude, freq, speed, directionAB, directionCD);
            }

            y /= waveCount;
            y *= waveMaxHeight;

            // Add a falloff for the waves based on terrain height.
            var falloff = Mathf.Pow(Mathf.Clamp01(terrainY / WaveYFallOffStart), 2f);
            // A terrainY of -5 gives a falloff of (-5 / -10)² = 0.25. Any terrainY at or above 0
            // yields zero height, and -10 or below keeps the full height.
            y = Mathf.Lerp(0, y, falloff);
            return y;
        }

        private static float SampleWave(float x, float z, in Vector4 amplitude, in Vector4 frequency,
            in Vector4 speed, in Vector4 directionAB, in Vector4 directionCD) {

            var xy = new Vector4(
                frequency.x * Dot2(directionAB.x, directionAB.y, x, z),
                frequency.y * Dot2(directionAB.z, directionAB.w, x, z),
                frequency.z * Dot2(directionCD.x, directionCD.y, x, z),
                frequency.w * Dot2(directionCD.z, directionCD.w, x, z));

            // The amplitudes sum to 1.15, which bounds each layer, and so the average, to [-1.15,
            // 1.15] before it is scaled by waveMaxHeight.
            return Vector4.Dot(new Vector4(Mathf.Sin(xy.x + speed.x),
                Mathf.Sin(xy.y + speed.y),
                Mathf.Sin(xy.z + speed.z),
                Mathf.Sin(xy.w + speed.w)), amplitude);
        }
    }
}
