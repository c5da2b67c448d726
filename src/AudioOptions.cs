/*
 * Holds five volume levels, each defaulting to 0.7, which Json.NET reads and writes under their
 * property names. A level changes only through its setter. The setter clamps the input to 0..1 and
 * drops changes that MathUtils.FloatEquals treats as equal at a tolerance of 0.0001. Otherwise it
 * stores the value and raises the shared options-updated event for that one option type. CopyFrom
 * overwrites all five levels at once without raising any event.
 */
using Newtonsoft.Json;
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN
{
    public sealed class AudioOptions
    {
        /// <summary>
        /// Private setters keep writes inside this class, and the JsonProperty attribute still lets
        /// Json.NET fill them when it deserializes.
        /// </summary>
        [JsonProperty(nameof(MasterVolume))] public float MasterVolume { get; private set; } = 0.7f;
        [JsonProperty(nameof(AmbientVolume))] public float AmbientVolume { get; private set; } = 0.7f;
        [JsonProperty(nameof(EffectVolume))] public float EffectVolume { get; private set; } = 0.7f;
        [JsonProperty(nameof(InterfaceVolume))] public float InterfaceVolume { get; private set; } = 0.7f;
        [JsonProperty(nameof(MusicVolume))] public float MusicVolume { get; private set; } = 0.7f;

        public void CopyFrom(AudioOptions options)
        {
            // A null source keeps every current value, so an options file without an Audio section
            // leaves the levels as they were.
            if (options == null)
            {
                return;
            }

            MasterVolume = options.MasterVolume;
            AmbientVolume = options.AmbientVolume;
            EffectVolume = options.EffectVolume;
            InterfaceVolume = options.InterfaceVolume;
            MusicVolume = options.MusicVolume;
        }

        public void SetMasterVolume(float volume)
        {
            // Clamping comes before the comparison, so 1.5 is stored as 1 and -0.2 as 0.
            volume = Mathf.Clamp01(volume);
            // When the clamped value counts as equal to the stored one, nothing is written and no
            // event is raised.
            if (MathUtils.FloatEquals(MasterVolume, volume, 0.0001f))
            {
                return;
            }

            MasterVolume = volume;
            // GameOptions subscribes OnOptionsUpdate to this event, so each accepted change also
            // rewrites the options file.
            GameOptions.Events.TriggerOptionsUpdatedEvent(OptionType.MasterVolume);
        }

        public void SetAmbientVolume(float volume)
        {
            volume = Mathf.Clamp01(volume);
            if (MathUtils.FloatEquals(AmbientVolume, volume, 0.0001f))
            {
                return;
            }

            AmbientVolume = volume;
            GameOptions.Events.TriggerOptionsUpdatedEvent(OptionType.AmbientVolume);
        }

        public void SetEffectVolume(float volume)
        {
            volume = Mathf.Clamp01(volume);
            if (MathUtils.FloatEquals(EffectVolume, volume, 0.0001f))
            {
                return;
            }

            EffectVolume = volume;
            GameOptions.Events.TriggerOptionsUpdatedEvent(OptionType.EffectVolume);
        }

        public void SetInterfaceVolume(float volume)
        {
            volume = Mathf.Clamp01(volume);
            if (MathUtils.FloatEquals(InterfaceVolume, volume, 0.0001f))
            {
                return;
            }

            InterfaceVolume = volume;
            GameOptions.Events.TriggerOptionsUpdatedEvent(OptionType.InterfaceVolume);
        }

        public void SetMusicVolume(float volume)
        {
            volume = Mathf.Clamp01(volume);
            if (MathUtils.FloatEquals(MusicVolume, volume, 0.0001f))
            {
                return;
            }

            MusicVolume = volume;
            GameOptions.Events.TriggerOptionsUpdatedEvent(OptionType.MusicVolume);
        }
    }
}
