/*
 * Base for components that wrap a Unity AudioSource with a volume category. Start subscribes to
 * option updates. When the master volume or this category's volume changes, the source's volume is
 * reset to the category volume times VolumeModifier.
 */
using System.Collections.Generic;
using UnityEngine;

namespace IXNOREN.Audio
{
    public abstract class AudioSourceController : IXNORENBehaviour
    {
        protected AudioSource Audio
        {
            get;
            set;
        }

        /// <summary>
        /// Defaults to Effect; the ambient sources switch it to Ambient in their Start.
        /// </summary>
        protected AudioCategory AudioCategory
        {
            get;
            set;
        } = AudioCategory.Effect;

        public float VolumeModifier = 1f;

        protected virtual void Start()
        {
            // Subclasses overriding Start must call base.Start, or option changes never reach this
            // source.
            GameOptions.Events.OptionsUpdatedEvent += OnOptionsUpdatedEvent;
        }

        private void OnOptionsUpdatedEvent(HashSet<OptionType> options)
        {
            if (!IsAffectedByOptionUpdate(options))
            {
                return;
            }
            OnVolumeUpdated();
        }

        private bool IsAffectedByOptionUpdate(HashSet<OptionType> options)
        {
            if (options.Contains(OptionType.MasterVolume))
            {
                return true;
            }
            // Categories not listed here react only to master volume changes.
            switch (AudioCategory)
            {
                case AudioCategory.Ambient:
                    return options.Contains(OptionType.AmbientVolume);

                case AudioCategory.Effect:
                    return options.Contains(OptionType.EffectVolume);

                case AudioCategory.Interface:
                    return options.Contains(OptionType.InterfaceVolume);

                case AudioCategory.Music:
                    return options.Contains(OptionType.MusicVolume);
            }
            return false;
        }

        protected virtual void OnVolumeUpdated()
        {
            if (Audio == null)
            {
                return;
            }
            // Sets the full adjusted volume without the per-frame level that ambient subclasses
            // multiply in; their next update overwrites it again.
            Audio.volume = GetAdjustedVolume();
        }

        protected float GetAdjustedVolume()
        {
            return Systems.Audio.GetVolume(AudioCategory) * VolumeModifier;
        }
    }
}
