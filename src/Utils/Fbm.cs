/*
 * Fractal noise built from layered octaves of a subclass's CalculateValue. After each octave,
 * frequency is multiplied by Lacunarity and amplitude by Gain. Each raw octave value passes
 * through ModifyNoise, using Modifier and ModifierPower from NoiseBase, before it is weighted. The
 * weighted sum is divided by an accumulated amplitude total and shifted so that -1 maps to 0 and 1
 * maps to 1.
 */
using UnityEngine;

namespace IXNOREN.Utils
{
    public abstract class Fbm : NoiseBase
    {
        public int Octaves                                      = 4;
        private float Amplitude                                 = 1;
        public float Gain                                       = .5f;
        public float Frequency                                  = 0.5f;
        public float Lacunarity                                 = 2;

        /// <summary>
        /// When false, Seed is added to y in 2D or to z in 3D before sampling, so different seeds
        /// read different regions of the same field.
        /// </summary>
        protected abstract bool UsesSeed { get; }
        protected abstract float CalculateValue
        (
            float x, float y,
            float frequency,
            float amplitude,
            int octave
        );

        protected abstract float CalculateValue
        (
            float x, float y, float z,
            float frequency,
            float amplitude,
            int octave
        );

        /// <summary>
        /// Persistence and Scale are alternate names that read and write Gain and Lacunarity.
        /// </summary>
        public float Persistence
        {
            get { return Gain; }
            set { Gain = value; }
        }

        public float Scale
        {
            get { return Lacunarity; }
            set { Lacunarity = value; }
        }

        public override float GetValue(float x, float y)
        {
            if(!UsesSeed)
                y += Seed;

            float res                                           = 0;
            float freq                                          = Frequency;
            float amp                                           = Amplitude;
            float scaling                                       = 0;
            float value                                         = 0;

            // With the defaults (Frequency 0.5, Lacunarity 2, Gain 0.5, Octaves 4), the octaves
            // sample at frequencies 0.5, 1, 2 and 4 with amplitudes 1, 0.5, 0.25 and 0.125. With
            // Octaves 0, scaling stays 0 and the result is NaN.
            for(var i = 0; i < Octaves; ++i) {
                value                                           = CalculateValue(x * freq, y * freq, freq, amp, i);
                value                                           = ModifyNoise(value);

                res                                             += value * amp;
                freq                                            *= Lacunarity;
                amp                                             *= Gain;
                // scaling is added after amp has been reduced, so with the defaults it totals
                // 0.5+0.25+0.125+0.0625 = 0.9375.
                scaling                                         += amp;
            }

            return ((res / scaling) + 1) * 0.5F;
        }

        public override float GetValue(float x, float y, float z)
        {
            if(!UsesSeed)
                z += Seed;

            float res                                           = 0;
            float freq                                          = Frequency;
            float amp                                           = Amplitude;
            float scaling                                       = 0;
            float value                                         = 0;

            for(var i = 0; i < Octaves; ++i) {
                value                                           = CalculateValue(x * freq, y * freq, z * freq, freq, amp, i);
                value                                           = ModifyNoise(value);

                res                                             += value * amp;
                // Here scaling is added before amp is reduced, so with the defaults it totals
                // 1+0.5+0.25+0.125 = 1.875.
                scaling                                         += amp;
                freq                                            *= Lacunarity;
                amp                                             *= Gain;
            }

            return ((res / scaling) + 1) * 0.5F;
        }

        /// <summary>
        /// With value -0.5 and power 2, each modifier gives 0.25. Ridges turns values near 0 into
        /// peaks near 1. With the default power 1, Squared returns the value unchanged.
        /// </summary>
        private float ModifyNoise(float value)
        {
            switch (Modifier) {
                case NoiseModifier.Valleys: return Mathf.Pow(Mathf.Abs(value), ModifierPower);
                case NoiseModifier.Ridges: return Mathf.Pow(1 - Mathf.Abs(value), ModifierPower);
                case NoiseModifier.Squared: return Mathf.Pow(value, ModifierPower);
                case NoiseModifier.None: return value;
                default: return value;
            }
        }
    }
}
