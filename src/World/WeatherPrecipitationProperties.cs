/*
 * Rain and thunder settings; PrecipitationManager scales rain emission by RainIntensity and
 * multiplies wind speed by RainMaxAngle, 0.5 by default, to tilt the rain.
 */
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.World
{
    public sealed class WeatherPrecipitationProperties
    {
        public float RainIntensity;
        public float RainMaxAngle = 0.5f;
        public float ThunderFrequency;
        public float ThunderIntensity;

        public void CopyInto(WeatherPrecipitationProperties other)
        {
            other.RainIntensity = RainIntensity;
            other.RainMaxAngle = RainMaxAngle;
            other.ThunderFrequency = ThunderFrequency;
            other.ThunderIntensity = ThunderIntensity;
        }
    }
}
