/*
 * Holds the ambient, sun and moon light settings of a weather profile; CopyInto writes them into
 * another instance, with gradients passed through Copy. HeavenlyBody samples the surface and light
 * gradients at its VisibleProgress01 and blends between the horizon and zenith intensities with
 * its light-curve factor.
 */
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.World
{
    public sealed class WeatherLightProperties
    {
        public Gradient AmbientColor = new Gradient();
        /// <summary>
        /// HDR gradient, so surface colours may exceed 1 for emissive tints.
        /// </summary>
        [GradientUsage(true)]
        public Gradient SunSurfaceColor = new Gradient();
        public Gradient SunLightColor = new Gradient();
        public float SunLightHorizonIntensity;
        public float SunLightZenithIntensity;
        [GradientUsage(true)]
        public Gradient MoonSurfaceColor = new Gradient();
        public Gradient MoonLightColor = new Gradient();
        public float MoonLightHorizonIntensity;
        public float MoonLightZenithIntensity;

        public void CopyInto(WeatherLightProperties other)
        {
            other.AmbientColor = AmbientColor.Copy();
            other.SunSurfaceColor = SunSurfaceColor.Copy();
            other.SunLightColor = SunLightColor.Copy();
            other.SunLightHorizonIntensity = SunLightHorizonIntensity;
            other.SunLightZenithIntensity = SunLightZenithIntensity;
            other.MoonSurfaceColor = MoonSurfaceColor.Copy();
            other.MoonLightColor = MoonLightColor.Copy();
            other.MoonLightHorizonIntensity = MoonLightHorizonIntensity;
            other.MoonLightZenithIntensity = MoonLightZenithIntensity;
        }
    }
}
