/*
 * Component bundling one weather state: light, sky, wind, cloud, fog, precipitation and water
 * settings, plus the storm intensity from which it may be chosen. CopyInto writes each group into
 * the matching existing group of another profile, so those groups must be non-null.
 */
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;

namespace IXNOREN.World
{
    public sealed class WeatherProfile : IXNORENBehaviour
    {
        public string Id;
        [OdinSerialize]
        public WeatherLightProperties Light = new WeatherLightProperties();
        [OdinSerialize]
        public WeatherSkyProperties Sky = new WeatherSkyProperties();
        [OdinSerialize]
        public WeatherWindProperties Wind = new WeatherWindProperties();
        [OdinSerialize]
        public WeatherCloudProperties Clouds = new WeatherCloudProperties();
        [OdinSerialize]
        public WeatherFogProperties Fog = new WeatherFogProperties();
        [OdinSerialize]
        public WeatherPrecipitationProperties Precipitation = new WeatherPrecipitationProperties();
        [OdinSerialize]
        public WeatherWaterProperties Water = new WeatherWaterProperties();
        /// <summary>
        /// Lower bound used by WeatherProfileDictionary when picking a profile for a storm
        /// intensity; neither CopyInto nor Reset touches it.
        /// </summary>
        public float MinimumStormIntensity;
        
        public void CopyInto(WeatherProfile other)
        {
            // Id is filled only when the target has none, so a named target keeps its own Id.
            other.Id ??= Id;
            Light.CopyInto(other.Light);
            Sky.CopyInto(other.Sky);
            Wind.CopyInto(other.Wind);
            Clouds.CopyInto(other.Clouds);
            Fog.CopyInto(other.Fog);
            Precipitation.CopyInto(other.Precipitation);
            Water.CopyInto(other.Water);
        }

        public void Reset()
        {
            // Every group is replaced with fresh defaults; Id is kept.
            Light = new WeatherLightProperties();
            Sky = new WeatherSkyProperties();
            Wind = new WeatherWindProperties();
            Clouds = new WeatherCloudProperties();
            Fog = new WeatherFogProperties();
            Precipitation = new WeatherPrecipitationProperties();
            Water = new WeatherWaterProperties();
        }
    }
    
}
