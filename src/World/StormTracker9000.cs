/*
 * Computes a storm intensity at a horizontal position from three terms: an outer falloff that
 * rises far from the centre, an eye near the centre, and two spiral bands that rotate with the
 * scene clock. The result is the largest of the three. The centre uses the same coordinate on x
 * and z.
 */
using System.Collections.Generic;
using UnityEngine;

using IXNOREN.Utils;

namespace IXNOREN.World
{
    public sealed class StormTracker9000
    {
        public float StormCenter { get; set; }
        public float SpinRate { get; set; }
        public float BandWidth { get; set; }
        public float IntensityWidth { get; set; }
        public float IntensityFade { get; set; }
        public float CenterSize { get; set; }
        public float CenterFade { get; set; }

        public StormTracker9000(float center, float spinRate, float bandWidth, float intensityWidth, float intensityFade, float centerSize, float centerFade)
        {
            this.StormCenter = center;
            this.SpinRate = spinRate;
            this.BandWidth = bandWidth;
            this.IntensityWidth = intensityWidth;
            this.IntensityFade = intensityFade;
            this.CenterSize = centerSize;
            this.CenterFade = centerFade;
        }

        public float GetStormIntensity(Vector3 position)
        {
            return GetStormIntensity(position.x, position.z);
        }

        public float GetStormIntensity(float x, float z)
        {
            return GetStormIntensityInternal(x, z);
        }

        public List<float> GetStormIntensities(List<Vector3> positions)
        {
            List<float> intensities = new List<float>(positions.Count);

            foreach (Vector3 position in positions)
                intensities.Add(GetStormIntensityInternal(position.x, position.z));

            return intensities;
        }

        public List<float> GetStormIntensities(List<(float x, float z)> positions)
        {
            List<float> intensities = new List<float>(positions.Count);

            foreach ((float x, float z) in positions)
                intensities.Add(GetStormIntensityInternal(x, z));

            return intensities;
        }

        private float GetStormIntensityInternal(float x, float z)
        {
            // The storm centre sits at (StormCenter, StormCenter) on the x and z axes.
            Vector2 toOrigin = new Vector2(this.StormCenter - x, this.StormCenter - z);

            float regionRadius = toOrigin.magnitude;
            // Ramps between radii 22000 and 30000, so distant positions read as full storm.
            float falloff = MathUtils.SmoothStep(22000f, 30000f, regionRadius);
            // Inverted ramp that is highest inside CenterSize - CenterFade and falls off toward
            // CenterSize. The fallback settings of 10000 and 10000 ramp from the centre out to
            // radius 10000.
            float eye = 1f - MathUtils.SmoothStep(this.CenterSize - this.CenterFade, this.CenterSize, regionRadius);
            float spiral = GetStormBandIntensity(in toOrigin);

            return Mathf.Max(falloff, eye, spiral);
        }

        private float GetStormBandIntensity(in Vector2 toOrigin)
        {
            float min = 0f;
            float max = 0.5f;

            // Converts the direction to a 0-1 turn, reverses it, shifts it by elapsed time times
            // -SpinRate, and wraps it, so the bands sweep around over time.
            float rotation01 = MathUtils.Fract01(1f - MathUtils.GetAngle01(in toOrigin) + GameManager.MainScene.Clock.TotalElapsed * -this.SpinRate);

            float dMin = rotation01 - min;
            float dMax = rotation01 - max;

            // Two arms start half a turn apart, and each mask passes only the quarter turn after
            // its start. For example, rotation01 0.6 gives dMax 0.1, which selects the second arm.
            float maskMin = dMin > 0 && dMin < 0.25f ? 1f : 0f;
            float maskMax = dMax > 0 && dMax < 0.25f ? 1f : 0f;

            // Scales the position within the active quarter turn to 0-1. Outside both arms it is
            // 0.
            float distortion = Mathf.Max(dMin * maskMin, dMax * maskMax) * 4f;

            float fadeOut = 0.3f;
            float swirlWidth = 0.6f;

            // Rises over the first 0.6 and fades over the last 0.3. Distortion 0.4 gives about
            // 0.67, 0.85 gives 1 - 0.5 = 0.5, and 1.0 gives 0.
            return Mathf.Clamp01(distortion / swirlWidth) - Mathf.Clamp01((distortion - (1f - fadeOut)) / fadeOut);
        }
    }
}
