// Stand-in for UnityEngine's Gradient: colour keys and alpha keys over 0..1, and the colour they blend to at a time.
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Colour and alpha keys, each kept in time order. Evaluate blends linearly between the keys either side of the
    /// time and holds the end keys' values beyond them. A new gradient is opaque white.
    /// </summary>
    [Serializable]
    public class Gradient
    {
        private GradientColorKey[] ColorKeys =
        {
            new GradientColorKey(new Color(1f, 1f, 1f, 1f), 0f),
            new GradientColorKey(new Color(1f, 1f, 1f, 1f), 1f)
        };

        private GradientAlphaKey[] AlphaKeys =
        {
            new GradientAlphaKey(1f, 0f),
            new GradientAlphaKey(1f, 1f)
        };

        /// <summary>A copy of the colour keys in time order; setting it replaces them.</summary>
        public GradientColorKey[] colorKeys
        {
            get => (GradientColorKey[])ColorKeys.Clone();
            set => ColorKeys = Sorted(value, k => k.time);
        }

        /// <summary>A copy of the alpha keys in time order; setting it replaces them.</summary>
        public GradientAlphaKey[] alphaKeys
        {
            get => (GradientAlphaKey[])AlphaKeys.Clone();
            set => AlphaKeys = Sorted(value, k => k.time);
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        /// <summary>The colour at time (0..1): RGB from the colour keys, alpha from the alpha keys.</summary>
        public Color Evaluate(float time)
        {
            Color rgb = new Color(1f, 1f, 1f, 1f);
            if (ColorKeys.Length > 0)
            {
                int i = Segment(ColorKeys.Length, k => ColorKeys[k].time, time, out float f);
                rgb = i < 0 ? ColorKeys[0].color : Color.Lerp(ColorKeys[i].color, ColorKeys[i + 1].color, f);
            }
            float alpha = 1f;
            if (AlphaKeys.Length > 0)
            {
                int i = Segment(AlphaKeys.Length, k => AlphaKeys[k].time, time, out float f);
                alpha = i < 0 ? AlphaKeys[0].alpha : Mathf.Lerp(AlphaKeys[i].alpha, AlphaKeys[i + 1].alpha, f);
            }
            return new Color(rgb.r, rgb.g, rgb.b, alpha);
        }

        /// <summary>
        /// The index of the key that starts the span around time, with the fraction of the way to the next key;
        /// before the first key that is key 0 at 0, after the last the last span at 1 (-1 when there is one key).
        /// </summary>
        private static int Segment(int count, Func<int, float> timeOf, float time, out float fraction)
        {
            fraction = 0f;
            if (count < 2)
            {
                return -1;
            }
            if (time <= timeOf(0))
            {
                return 0;
            }
            for (int i = 0; i < count - 1; i++)
            {
                float t1 = timeOf(i + 1);
                if (time <= t1)
                {
                    float t0 = timeOf(i);
                    fraction = t1 > t0 ? (time - t0) / (t1 - t0) : 1f;
                    return i;
                }
            }
            fraction = 1f;
            return count - 2;
        }

        private static T[] Sorted<T>(T[] keys, Func<T, float> timeOf)
        {
            // OrderBy is a stable sort, so keys at the same time keep their order.
            return keys == null ? new T[0] : keys.OrderBy(timeOf).ToArray();
        }
    }
}
