/*
 * Owns the audio subsystem. Initialize creates the dictionary and starts populating it.
 * PostInitialize finds or adds the interface, ambient and weapon controllers, then initializes
 * them. Shutdown unloads the dictionary's resources. Update assigns mappings once the dictionary's
 * loading completes, and IsReady reports the dictionary's ready flag. The PlayAudio and
 * PlayLoopedAudio overloads either resolve an id or take a resource directly, then hand it to a
 * one-shot or looped source. GetVolume combines the master volume with a per-category volume from
 * the game options.
 */
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.Audio
{
    public sealed class AudioManager : IXNORENBehaviour, ISystemManager
    {
        /// <summary>
        /// False until the dictionary exists and reports ready.
        /// </summary>
        public bool IsReady => AudioDictionary?.Ready ?? false;

        public AudioEvents Events
        {
            get;
            private set;
        }

        public AudioDictionary AudioDictionary
        {
            get;
            private set;
        }

        public InterfaceAudioController InterfaceAudio
        {
            get;
            private set;
        }

        public AmbientAudioController AmbientAudio
        {
            get;
            private set;
        }

        public WeaponAudioController WeaponAudio
        {
            get;
            private set;
        }

        public Vector3 AudioListenerPosition
        {
            // Distances are measured from the player camera object's position, which this getter
            // dereferences on every call.
            get => Systems.PlayerData.PlayerCameraGo.transform.position;
        }

        public float MasterVolume
        {
            get => GameOptions.Audio.MasterVolume;
        }

        public float AmbientVolume
        {
            get => GameOptions.Audio.AmbientVolume;
        }

        public float EffectVolume
        {
            get => GameOptions.Audio.EffectVolume;
        }

        public float InterfaceVolume
        {
            get => GameOptions.Audio.InterfaceVolume;
        }

        public float MusicVolume
        {
            get => GameOptions.Audio.MusicVolume;
        }

        public bool Initialize()
        {
            Events = new AudioEvents();

            AudioDictionary = new AudioDictionary();
            // Returns whatever Populate reports; mappings are assigned later, in Update.
            return AudioDictionary.Populate();
        }

        public void PostInitialize()
        {
            // All three controllers are resolved before any of them is initialized.
            InterfaceAudio = gameObject.GetFromChildrenOrAddComponent<InterfaceAudioController>(false);
            AmbientAudio = gameObject.GetFromChildrenOrAddComponent<AmbientAudioController>(false);
            WeaponAudio = gameObject.GetFromChildrenOrAddComponent<WeaponAudioController>(false);

            InterfaceAudio.Initialize();
            AmbientAudio.Initialize();
            WeaponAudio.Initialize();
        }

        public bool Shutdown()
        {
            AudioDictionary.UnloadAll();
            return true;
        }

        private void Update()
        {
            if (AudioDictionary == null)
            {
                return;
            }
            // Mappings are assigned only once the dictionary's status reports that loading is
            // complete; until then this check does nothing each frame.
            if (AudioDictionary.Status == ResourceMapStatus.LoadingComplete)
            {
                AudioDictionary.AssignMappings();
            }
        }

        #region Audio Players

        /// <summary>
        /// Unknown ids, and positions farther than maxDistance from the listener, are dropped
        /// without creating a source.
        /// </summary>
        public void PlayAudio(string id, AudioCategory audioType, Vector3 positionWS, float minDistance, float maxDistance, float volume = 1f, System.Func<float> volumeCallback = null)
        {
            AudioResource audio = AudioDictionary.GetAudioResource(id);
            if (audio == null)
            {
                return;
            }
            if (!IsAudioNearby(positionWS, maxDistance))
            {
                return;
            }
            // A null parent means positionWS is used as the world position.
            SingleShotAudioSource.Play(audio, audioType, volume, positionWS, null, minDistance, maxDistance, volumeCallback);
        }

        public void PlayAudio(string id, AudioCategory audioType, Transform parent, float minDistance, float maxDistance, float volume = 1f, System.Func<float> volumeCallback = null)
        {
            AudioResource audio = AudioDictionary.GetAudioResource(id);
            if (audio == null)
            {
                return;
            }
            if (!IsAudioNearby(parent.transform.position, maxDistance))
            {
                return;
            }
            // With a parent, a zero position is passed, and the parent's world position is used
            // only for the distance check.
            SingleShotAudioSource.Play(audio, audioType, volume, Vector3.zero, parent, minDistance, maxDistance, volumeCallback);
        }

        public void PlayAudio(AudioResource audio, AudioCategory audioType, Vector3 positionWS, float minDistance, float maxDistance, float volume = 1f, System.Func<float> volumeCallback = null)
        {
            if (audio == null)
            {
                return;
            }
            if (!IsAudioNearby(positionWS, maxDistance))
            {
                return;
            }
            SingleShotAudioSource.Play(audio, audioType, volume, positionWS, null, minDistance, maxDistance, volumeCallback);
        }

        public void PlayAudio(AudioResource audio, AudioCategory audioType, Transform parent, float minDistance, float maxDistance, float volume = 1f, System.Func<float> volumeCallback = null)
        {
            if (audio == null)
            {
                return;
            }
            if (!IsAudioNearby(parent.transform.position, maxDistance))
            {
                return;
            }
            SingleShotAudioSource.Play(audio, audioType, volume, Vector3.zero, parent, minDistance, maxDistance, volumeCallback);
        }

        /// <summary>
        /// This overload skips the distance check and passes no position or parent.
        /// </summary>
        public void PlayAudio(AudioResource audio, AudioCategory audioType, float volume = 1f)
        {
            if (audio == null)
            {
                return;
            }
            SingleShotAudioSource.Play(audio, audioType, volume);
        }

        /// <summary>
        /// Unlike the one-shot overloads, looped sources are not checked against the listener
        /// distance; an unknown id returns null.
        /// </summary>
        public LoopedAudioSource PlayLoopedAudio(string id, AudioCategory audioType, Vector3 positionWS, float minDistance, float maxDistance, float volume = 1f, System.Func<float> volumeCallback = null)
        {
            AudioResource audio = AudioDictionary.GetAudioResource(id);
            if (audio == null)
            {
                return null;
            }
            return PlayLoopedAudio(audio, audioType, positionWS, minDistance, maxDistance, volume, volumeCallback);
        }

        public LoopedAudioSource PlayLoopedAudio(string id, AudioCategory audioType, Transform parent, float minDistance, float maxDistance, float volume = 1f, System.Func<float> volumeCallback = null)
        {
            AudioResource audio = AudioDictionary.GetAudioResource(id);
            if (audio == null)
            {
                return null;
            }
            return PlayLoopedAudio(audio, audioType, parent, minDistance, maxDistance, volume, volumeCallback);
        }

        public LoopedAudioSource PlayLoopedAudio(AudioResource audio, AudioCategory audioType, Vector3 positionWS, float minDistance, float maxDistance, float volume = 1f, System.Func<float> volumeCallback = null)
        {
            return LoopedAudioSource.Play(audio, audioType, positionWS, null, minDistance, maxDistance, volume, volumeCallback);
        }

        public LoopedAudioSource PlayLoopedAudio(AudioResource audio, AudioCategory audioType, Transform parent, float minDistance, float maxDistance, float volume = 1f, System.Func<float> volumeCallback = null)
        {
            return LoopedAudioSource.Play(audio, audioType, null, parent, minDistance, maxDistance, volume, volumeCallback);
        }

        #endregion

        public float DistanceToAudioListener(Vector3 positionWS)
        {
            return Vector3.Distance(positionWS, AudioListenerPosition);
        }

        public bool IsAudioNearby(Vector3 positionWS, float maxDistance)
        {
            // The check is inclusive, so a source exactly at maxDistance still counts as nearby.
            return DistanceToAudioListener(positionWS) <= maxDistance;
        }

        public float GetVolume(AudioCategory category)
        {
            // Example: master 0.8 and ambient 0.5 give 0.4; any category not listed gets the
            // master volume alone.
            switch (category)
            {
                case AudioCategory.Ambient:
                    return MasterVolume * AmbientVolume;

                case AudioCategory.Effect:
                    return MasterVolume * EffectVolume;

                case AudioCategory.Interface:
                    return MasterVolume * InterfaceVolume;

                case AudioCategory.Music:
                    return MasterVolume * MusicVolume;

                default:
                    return MasterVolume;
            }
        }
    }
}
