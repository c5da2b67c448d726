/*
 * Ambient source for one kind of weather. Each frame its level is read from the local weather
 * state: wind speed, rain intensity or thunder intensity. Wind and rain loop, while thunder plays
 * as randomly spaced one-shots whose delay range follows the current thunder frequency. Play
 * builds the game object and returns null when the weather manager names no resource for the
 * requested type.
 */
using UnityEngine;
using IXNOREN.World;

namespace IXNOREN.Audio
{
    public sealed class WeatherAmbientAudioSource : AmbientAudioSource
    {
        private WeatherAudioType WeatherType
        {
            get;
            set;
        }

        private void Update()
        {
            // Any type not listed keeps a level of 0, which leaves its sound stopped or paused.
            float playback01 = 0f;
            switch (WeatherType)
            {
                case WeatherAudioType.Wind:
                    playback01 = Scene.Environment.Weather.Local.Wind.Speed;
                    break;

                case WeatherAudioType.Rain:
                    playback01 = Scene.Environment.Weather.Local.Precipitation.RainIntensity;
                    break;

                case WeatherAudioType.Thunder:
                    playback01 = Scene.Environment.Weather.Local.Precipitation.ThunderIntensity;
                    break;
            }

            // Delays are refreshed before playback so that a newly drawn wait uses the current
            // frequency.
            UpdateAudioDelay();
            UpdateAudioPlayback(playback01);
        }

        private void UpdateAudioDelay()
        {
            if (WeatherType == WeatherAudioType.Thunder)
            {
                // Example: a frequency of 4 gives MaxDelay 60 / 4 = 15 seconds and MinDelay 11.25
                // seconds.
                MaxDelay = 60f / Scene.Environment.Weather.Local.Precipitation.ThunderFrequency;
                MinDelay = MaxDelay * 0.75f;
            }
        }

        public static WeatherAmbientAudioSource Play(WeatherManager weather, WeatherAudioType weatherType, Transform parent)
        {
            string weatherAudioResource = string.Empty;
            bool hasLoop = false;
            switch (weatherType)
            {
                case WeatherAudioType.Wind:
                    weatherAudioResource = weather.WindAudioSource;
                    hasLoop = true;
                    break;

                case WeatherAudioType.Rain:
                    weatherAudioResource = weather.RainAudioSource;
                    hasLoop = true;
                    break;

                case WeatherAudioType.Thunder:
                    weatherAudioResource = weather.ThunderAudioSource;
                    hasLoop = false;
                    break;
            }

            // If the type has no resource set, this returns null and creates no game object.
            if (string.IsNullOrEmpty(weatherAudioResource))
            {
                return null;
            }

            GameObject go = new GameObject($"Ambient Audio - {weatherType}");
            go.transform.parent = parent;
            WeatherAmbientAudioSource ambient = go.AddComponent<WeatherAmbientAudioSource>();
            ambient.AudioResource = weatherAudioResource;
            ambient.Audio = go.AddComponent<AudioSource>();
            // Only wind and rain loop; the non-looping thunder source makes the base class use
            // periodic playback.
            ambient.Audio.loop = hasLoop;
            ambient.WeatherType = weatherType;
            return ambient;
        }
    }
}
