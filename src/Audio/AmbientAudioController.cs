/*
 * Drives the ambient sound layer each frame once the scene is ready. Regional loops are created on
 * demand, keyed by audio id, and retargeted whenever the local region set reports an update.
 * Weather sources for wind, rain and thunder are created once, on the first ready frame. The
 * controller only creates and retargets these child sources; each RegionalAmbientAudioSource or
 * WeatherAmbientAudioSource runs its own fade and playback in its own Update.
 */
using System.Collections.Generic;
using IXNOREN.World;

namespace IXNOREN.Audio
{
    public sealed class AmbientAudioController : IXNORENBehaviour
    {
        /// <summary>
        /// Keyed by audio resource id, so two regions naming the same id share one source; entries
        /// are never removed here, only retargeted to zero influence.
        /// </summary>
        private Dictionary<string, RegionalAmbientAudioSource> RegionalAmbientInfluence = new Dictionary<string, RegionalAmbientAudioSource>();

        private List<AmbientAudioSource> ArbitraryAmbientAudioSources = new List<AmbientAudioSource>();

        /// <summary>
        /// Stays null until the first ready frame, when UpdateWeatherAmbientLevels builds it
        /// exactly once.
        /// </summary>
        private Dictionary<WeatherAudioType, WeatherAmbientAudioSource> WeatherAmbientAudioSources;

        public void Initialize()
        {

        }

        private void Update()
        {
            if (!SceneReady())
            {
                return;
            }

            UpdateRegionalAmbientInfluenceLevels();
            UpdateWeatherAmbientLevels();
        }

        private void UpdateRegionalAmbientInfluenceLevels()
        {
            // Regions are only re-evaluated on frames where the local region set reports a change,
            // since every retarget restarts each source's fade.
            if (!Scene.World.LocalRegions.HasUpdated)
            {
                return;
            }

            // Fade out all regions
            foreach (KeyValuePair<string, RegionalAmbientAudioSource> pair in RegionalAmbientInfluence)
            {
                // Every existing source is first retargeted to zero so that a region no longer
                // nearby fades out; sources still in range are retargeted again below in the same
                // frame, and that later call overwrites the zero target.
                pair.Value.SetInfluenceAndOffset(0f, UnityEngine.Vector3.zero);
            }

            // Set region influence
            IEnumerable<LocalRegionInfluence> regions = Scene.World.LocalRegions.GetLocalRegions();
            foreach (LocalRegionInfluence region in regions)
            {
                if (region.Region.AmbientAudio.Count == 0)
                {
                    continue;
                }

                foreach (string ambientAudio in region.Region.AmbientAudio)
                {
                    if (RegionalAmbientInfluence.ContainsKey(ambientAudio))
                    {
                        // If two local regions list the same id, the one enumerated last sets the
                        // influence and direction; the values are not summed.
                        RegionalAmbientInfluence[ambientAudio].SetInfluenceAndOffset(region.LocalInfluence, region.AverageDirection);
                    }
                    else
                    {
                        // A new source starts at zero influence, so setting its target right after
                        // creation makes it fade in over the transition rather than start at full
                        // level.
                        RegionalAmbientInfluence[ambientAudio] = RegionalAmbientAudioSource.Play(ambientAudio, transform);
                        RegionalAmbientInfluence[ambientAudio].SetInfluenceAndOffset(region.LocalInfluence, region.AverageDirection);
                    }
                }
            }
        }

        private void UpdateWeatherAmbientLevels()
        {
            if (WeatherAmbientAudioSources == null)
            {
                // Play returns null when the weather manager names no resource for that type, so a
                // value in this dictionary can be null.
                WeatherAmbientAudioSources = new Dictionary<WeatherAudioType, WeatherAmbientAudioSource>
                {
                    { WeatherAudioType.Wind, WeatherAmbientAudioSource.Play(Scene.Environment.Weather, WeatherAudioType.Wind, transform) },
                    { WeatherAudioType.Rain, WeatherAmbientAudioSource.Play(Scene.Environment.Weather, WeatherAudioType.Rain, transform) },
                    { WeatherAudioType.Thunder, WeatherAmbientAudioSource.Play(Scene.Environment.Weather, WeatherAudioType.Thunder, transform) },
                };
            }
        }
    }
}
