using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace IXNOREN.Utils
{
    public static class GradientExtensions
    {
        // Unity's documented maximum of color keys and of alpha keys per gradient.
        private const int MaxGradientKeys = 8;

        private static T[] LimitKeys<T>(List<T> keys, System.Func<T, float> time)
        {
            var sorted = keys.OrderBy(time).ToList();
            if (sorted.Count <= MaxGradientKeys) return sorted.ToArray();
            return Enumerable.Range(0, MaxGradientKeys)
                .Select(i => sorted[i * (sorted.Count - 1) / (MaxGradientKeys - 1)]).ToArray();
        }
        /// <summary>
        /// Builds a new gradient from the source's keys, so later edits to either gradient leave
        /// the other unchanged.
        /// </summary>
        public static Gradient Copy(this Gradient source)
        {
            var copy = new Gradient();
            copy.SetKeys(source.colorKeys, source.alphaKeys);

            return copy;
        }

        /// <summary>
        /// f weights colours only: 0 keeps A, 1 takes B. Alpha is always the plain average of both,
        /// whatever f is.
        /// </summary>
        public static Gradient Mix(this Gradient gradientA, Gradient gradientB, float f = .5f)
        {
            // Blending color keys;
            var colorKeys = new List<GradientColorKey>();

            // Every key time of A is kept, and B is sampled there. For example, A red at 0.5 and B
            // blue at 0.5 give purple at f = 0.5.
            foreach (var colorKeyA in gradientA.colorKeys)
            {
                var colorA = colorKeyA.color;
                var colorB = gradientB.Evaluate(colorKeyA.time);

                colorKeys.Add(new GradientColorKey() { color = Color.Lerp(colorA, colorB, f), time = colorKeyA.time });
            }

            // Include B's colors not in matching positions from first pass.
            foreach (var colorKeyB in gradientB.colorKeys)
            {
                // Find it existing.
                if (!colorKeys.Any(k => MathUtils.FloatEquals(k.time, colorKeyB.time, .01f)))
                {
                    // Only B key times more than 0.01 away from any key already added get a key
                    // here, so close times do not produce duplicates.
                    var colorA = gradientA.Evaluate(colorKeyB.time);
                    var colorB = colorKeyB.color;
                    colorKeys.Add(new GradientColorKey() { color = Color.Lerp(colorA, colorB, f), time = colorKeyB.time });
                }
            }

            // Blending alpha.
            var alphaKeys = new List<GradientAlphaKey>();
            foreach (var alphaKeyA in gradientA.alphaKeys)
            {
                float alphaA = alphaKeyA.alpha;
                float alphaB = gradientB.Evaluate(alphaKeyA.time).a;

                // Averaged at half weight each. For example, alphas 1 and 0 give 0.5 even when f
                // is 0.2.
                alphaKeys.Add(new GradientAlphaKey() { alpha = (alphaA + alphaB) * .5f, time = alphaKeyA.time });
            }

            foreach (var alphaKeyB in gradientB.alphaKeys)
            {
                // Find it existing.
                if (!alphaKeys.Any(k => MathUtils.FloatEquals(k.time, alphaKeyB.time, .01f)))
                {
                    var alphaA = gradientA.Evaluate(alphaKeyB.time).a;
                    var alphaB = alphaKeyB.alpha;

                    alphaKeys.Add(new GradientAlphaKey() { alpha = (alphaA + alphaB) * .5f, time = alphaKeyB.time });
                }
            }

            // Finalize
            var f_gradient = new Gradient();
            // Unity limits how many keys a gradient holds. Two gradients with many keys at
            // different times can together go over that limit, so evenly spaced keys are kept.
            f_gradient.SetKeys(LimitKeys(colorKeys, k => k.time), LimitKeys(alphaKeys, k => k.time));

            return f_gradient;
        }
    }
}
