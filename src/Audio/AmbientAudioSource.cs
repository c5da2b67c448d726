/*
 * Base for ambient sounds whose loudness follows a 0..1 level that a subclass passes to
 * UpdateAudioPlayback each frame. Looping clips are primed in Start, then paused, resumed and
 * scaled by that level. Non-looping clips are replayed as one-shots at random intervals between
 * MinDelay and MaxDelay while the level is above zero. Subclasses must set AudioResource and the
 * Audio source before Start runs, because Start looks up the resource and assigns its clip.
 */
using IXNOREN.Utils;
using UnityEngine;

namespace IXNOREN.Audio
{
    public abstract class AmbientAudioSource : AudioSourceController
    {
        protected string AudioResource
        {
            get;
            set;
        }

        protected float MinDelay
        {
            get;
            set;
        }

        protected float MaxDelay
        {
            get;
            set;
        }

        /// <summary>
        /// Time the last periodic clip started; null means playback was silenced, and the next
        /// nonzero level resets it to the current time.
        /// </summary>
        private float? LastPeriodicPlay = 0f;

        /// <summary>
        /// Scheduled start of the next periodic clip; null while a clip plays or before a wait has
        /// been drawn.
        /// </summary>
        private float? NextPeriodicPlay
        {
            get;
            set;
        }

        protected override void Start()
        {
            base.Start();
            AudioResource resource = Systems.Audio.AudioDictionary.GetAudioResource(AudioResource);

            AudioCategory = AudioCategory.Ambient;
            Audio.clip = resource.Audio;
            // The resource's MaxVolume becomes the per-source multiplier used by
            // GetAdjustedVolume.
            VolumeModifier = resource.MaxVolume;

            if (Audio.loop)
            {
                Audio.volume = GetAdjustedVolume();
                // Play followed by Pause leaves the loop primed, so UnPause can resume it once the
                // level rises above zero.
                Audio.Play();
                Audio.Pause();
            }
        }

        protected void UpdateAudioPlayback(float playback01)
        {
            if (Audio.loop)
            {
                UpdateLoopingAudioPlayback(playback01);
            }
            else
            {
                UpdatePeriodicAudioPlayback(playback01);
            }
        }

        private void UpdateLoopingAudioPlayback(float playback01)
        {
            if (playback01 > 0f)
            {
                if (!Audio.isPlaying)
                {
                    Audio.UnPause();
                }
                // Example: level 0.5 with a category volume of 0.8 and a modifier of 1 gives a
                // volume of 0.4.
                Audio.volume = playback01 * GetAdjustedVolume();
            }
            else
            {
                if (Audio.isPlaying)
                {
                    Audio.Pause();
                }
            }
        }

        private void UpdatePeriodicAudioPlayback(float playback01)
        {
            if (MathUtils.IsZero(playback01))
            {
                Audio.Stop();
                LastPeriodicPlay = null;
                return;
            }

            LastPeriodicPlay = LastPeriodicPlay ?? Time.time;
            if (Audio.isPlaying)
            {
                Audio.volume = playback01 * GetAdjustedVolume();
            }
            else if (NextPeriodicPlay != null)
            {
                // Forces a play once more than MaxDelay seconds have passed since the last play,
                // even if the scheduled time has not arrived.
                bool timeout = LastPeriodicPlay != null && Time.time - LastPeriodicPlay.Value > MaxDelay;
                if (Time.time >= NextPeriodicPlay.Value || timeout)
                {
                    AudioResource resource = Systems.Audio.AudioDictionary.GetAudioResource(AudioResource);
                    Audio.clip = resource.SelectRandomClip();
                    Audio.Play();
                    Audio.volume = playback01 * GetAdjustedVolume();
                    LastPeriodicPlay = Time.time;
                    NextPeriodicPlay = null;
                }
            }
            else
            {
                // Example: MinDelay 3, MaxDelay 5 and a random value of 0.5 schedule the next play
                // 4 seconds from now; nothing plays this frame, and the schedule is checked from
                // the next frame on.
                NextPeriodicPlay = Time.time + MinDelay + (MaxDelay - MinDelay) * Systems.Random.NextFloat();
            }
        }
    }
}
