/*
 * Maps a progress value t through a named easing curve. Ease looks up the EasingType in a
 * dictionary of lambdas and private helpers, built once when the class is first used, and calls
 * the match. Curves that need endpoint guards or several branches live in the helper methods.
 * Nothing clamps t, so values outside 0..1 follow each formula's own shape.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace IXNOREN.Utils
{
    /// <summary>
    /// The easing curves of easings.net, one per EasingType and in its order. Each maps t in 0..1
    /// to 0 at t = 0 and 1 at t = 1; Back and Elastic overshoot on the way.
    /// </summary>
    public static class Easing
    {
        private const float Back1 = 1.70158f;
        private const float Back2 = Back1 * 1.525f;
        /// <summary>
        /// Back3 - Back1 is exactly 1, which puts InBack at 1 when t = 1: 2.70158 - 1.70158 = 1.
        /// </summary>
        private const float Back3 = Back1 + 1f;
        /// <summary>
        /// These set the sine period of the elastic curves. With 10t inside, Elastic3 gives one
        /// wave every 0.3 of t; with 20t inside, Elastic4 gives one every 0.225.
        /// </summary>
        private const float Elastic3 = 2f * Mathf.PI / 3f;
        private const float Elastic4 = 2f * Mathf.PI / 4.5f;

        /// <summary>
        /// Every EasingType needs an entry here; a missing one still compiles and only shows up
        /// when Ease is called with it. InCirc and OutCirc take the square root of 1 minus a
        /// square, which gives NaN once t leaves 0..1.
        /// </summary>
        private static readonly Dictionary<EasingType, Func<float, float>> Functions = new Dictionary<EasingType, Func<float, float>>
        {
            { EasingType.Linear, t => t },
            { EasingType.InSine, t => 1f - Mathf.Cos(t * Mathf.PI / 2f) },
            { EasingType.OutSine, t => Mathf.Sin(t * Mathf.PI / 2f) },
            { EasingType.InOutSine, t => -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f },
            { EasingType.InQuad, t => t * t },
            { EasingType.OutQuad, t => 1f - (1f - t) * (1f - t) },
            { EasingType.InOutQuad, t => t < 0.5f ? 2f * t * t : 1f - Mathf.Pow(-2f * t + 2f, 2f) / 2f },
            { EasingType.InCubic, t => t * t * t },
            { EasingType.OutCubic, t => 1f - Mathf.Pow(1f - t, 3f) },
            { EasingType.InOutCubic, t => t < 0.5f ? 4f * t * t * t : 1f - Mathf.Pow(-2f * t + 2f, 3f) / 2f },
            { EasingType.InQuartic, t => t * t * t * t },
            { EasingType.OutQuartic, t => 1f - Mathf.Pow(1f - t, 4f) },
            { EasingType.InOutQuartic, t => t < 0.5f ? 8f * t * t * t * t : 1f - Mathf.Pow(-2f * t + 2f, 4f) / 2f },
            { EasingType.InQuintic, t => t * t * t * t * t },
            { EasingType.OutQuintic, t => 1f - Mathf.Pow(1f - t, 5f) },
            { EasingType.InOutQuintic, t => t < 0.5f ? 16f * t * t * t * t * t : 1f - Mathf.Pow(-2f * t + 2f, 5f) / 2f },
            { EasingType.InExponential, t => t <= 0f ? 0f : Mathf.Pow(2f, 10f * t - 10f) },
            { EasingType.OutExponential, t => t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t) },
            { EasingType.InOutExponential, InOutExponential },
            { EasingType.InCirc, t => 1f - Mathf.Sqrt(1f - Mathf.Pow(t, 2f)) },
            { EasingType.OutCirc, t => Mathf.Sqrt(1f - Mathf.Pow(t - 1f, 2f)) },
            { EasingType.InOutCirc, t => t < 0.5f ? (1f - Mathf.Sqrt(1f - Mathf.Pow(2f * t, 2f))) / 2f : (Mathf.Sqrt(1f - Mathf.Pow(-2f * t + 2f, 2f)) + 1f) / 2f },
            { EasingType.InBack, t => Back3 * t * t * t - Back1 * t * t },
            { EasingType.OutBack, t => 1f + Back3 * Mathf.Pow(t - 1f, 3f) + Back1 * Mathf.Pow(t - 1f, 2f) },
            { EasingType.InOutBack, InOutBack },
            { EasingType.InElastic, InElastic },
            { EasingType.OutElastic, OutElastic },
            { EasingType.InOutElastic, InOutElastic },
            { EasingType.InBounce, t => 1f - OutBounce(1f - t) },
            { EasingType.OutBounce, OutBounce },
            { EasingType.InOutBounce, t => t < 0.5f ? (1f - OutBounce(1f - 2f * t)) / 2f : (1f + OutBounce(2f * t - 1f)) / 2f }
        };

        public static float Ease(EasingType type, float t)
        {
            if (!Functions.TryGetValue(type, out Func<float, float> function))
            {
                // A type with no entry is reported through Logger.Error, and t comes back
                // unchanged, so the curve behaves like Linear.
                Logger.Error($"No easing function for '{type}'.");
                return t;
            }

            return function(t);
        }

        private static float InOutExponential(float t)
        {
            // The guards are needed because the formula alone misses both ends: at t = 0 it gives
            // 2^-10 / 2 ≈ 0.000488, and at t = 1 it gives 1 - 0.000488.
            if (t <= 0f)
            {
                return 0f;
            }

            if (t >= 1f)
            {
                return 1f;
            }

            return t < 0.5f ? Mathf.Pow(2f, 20f * t - 10f) / 2f : (2f - Mathf.Pow(2f, -20f * t + 10f)) / 2f;
        }

        private static float InOutBack(float t)
        {
            return t < 0.5f
                ? Mathf.Pow(2f * t, 2f) * ((Back2 + 1f) * 2f * t - Back2) / 2f
                : (Mathf.Pow(2f * t - 2f, 2f) * ((Back2 + 1f) * (t * 2f - 2f) + Back2) + 2f) / 2f;
        }

        private static float InElastic(float t)
        {
            // Without this guard, t = 0 would give a small nonzero value from 2^-10 times the
            // sine. The guard also pins any t below 0 to 0 and any t above 1 to 1, unlike the
            // unguarded curves.
            if (t <= 0f || t >= 1f)
            {
                return t <= 0f ? 0f : 1f;
            }

            return -Mathf.Pow(2f, 10f * t - 10f) * Mathf.Sin((t * 10f - 10.75f) * Elastic3);
        }

        private static float OutElastic(float t)
        {
            if (t <= 0f || t >= 1f)
            {
                return t <= 0f ? 0f : 1f;
            }

            return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * 10f - 0.75f) * Elastic3) + 1f;
        }

        private static float InOutElastic(float t)
        {
            if (t <= 0f || t >= 1f)
            {
                return t <= 0f ? 0f : 1f;
            }

            return t < 0.5f
                ? -(Mathf.Pow(2f, 20f * t - 10f) * Mathf.Sin((20f * t - 11.125f) * Elastic4)) / 2f
                : Mathf.Pow(2f, -20f * t + 10f) * Mathf.Sin((20f * t - 11.125f) * Elastic4) / 2f + 1f;
        }

        private static float OutBounce(float t)
        {
            // n1 is d1 squared (2.75² = 7.5625), so the first arc n1·t² reaches exactly 1 at t =
            // 1/d1 ≈ 0.364. Each later arc is shifted to its centre and also returns to 1 at its
            // right end. For the last arc at t = 1: (0.125/2.75)²·7.5625 + 0.984375 = 0.015625 +
            // 0.984375 = 1.
            const float n1 = 7.5625f;
            const float d1 = 2.75f;

            if (t < 1f / d1)
            {
                return n1 * t * t;
            }

            if (t < 2f / d1)
            {
                // The arcs bottom out at 0.75, 0.9375 and 0.984375, so each bounce is lower than
                // the one before.
                t -= 1.5f / d1;
                return n1 * t * t + 0.75f;
            }

            if (t < 2.5f / d1)
            {
                t -= 2.25f / d1;
                return n1 * t * t + 0.9375f;
            }

            t -= 2.625f / d1;
            return n1 * t * t + 0.984375f;
        }
    }
}
