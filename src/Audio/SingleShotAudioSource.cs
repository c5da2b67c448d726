/*
 * Plays one clip from an audio resource once and then destroys its own game object. The static
 * Play methods create a new game object and attach this controller and an AudioSource. They set
 * the volume modifier to the caller's volume times the resource's maximum volume. Start then picks
 * a random clip and begins playback. Update deletes the object once playback has stopped, and
 * while the sound runs it reapplies any volume callback every frame.
 */
using System;
using UnityEngine;

namespace IXNOREN.Audio
{
    public sealed class SingleShotAudioSource : AudioSourceController
    {
        private AudioResource AudioResource { get; set; }

        private Func<float> VolumeCallback;

        protected override void Start()
        {
            base.Start();

            // The clip is chosen here rather than in Play, so AudioResource must already be
            // assigned by a Play method before Start runs.
            Audio.clip = AudioResource.SelectRandomClip();
            Audio.Play();
        }

        private void Update()
        {
            // This check comes before the volume update, so a finished sound is removed without
            // using the resource again. It depends on Start having already begun playback.
            if (!Audio.isPlaying)
            {
                Destroy(gameObject);
                return;
            }

            if (VolumeCallback != null)
            {
                VolumeModifier = VolumeCallback();
                VolumeModifier *= AudioResource.MaxVolume;
                Audio.volume = GetAdjustedVolume();
            }
        }

        public static SingleShotAudioSource Play(AudioResource audio,
                                                 AudioCategory audioType,
                                                 float volume,
                                                 Vector3 positionWS,
                                                 Transform parent,
                                                 float minDistance,
                                                 float maxDistance,
                                                 Func<float> volumeCallback)
        {
            if (audio == null)
            {
                return null;
            }

            var go = new GameObject("Single Shot Audio - " + audio.Id);
            // The object is first parented under the audio manager and placed at the world
            // position. If a parent is given, it replaces that one and the local position is
            // zeroed, so positionWS has no effect in that case.
            go.transform.parent = GameManager.Instance.Audio.transform;
            go.transform.position = positionWS;

            if (parent != null)
            {
                go.transform.parent = parent;
                go.transform.localPosition = Vector3.zero;
            }

            var controller = go.AddComponent<SingleShotAudioSource>();
            controller.AudioResource = audio;
            controller.VolumeModifier = volume * audio.MaxVolume;
            controller.AudioCategory = audioType;
            controller.VolumeCallback = volumeCallback;

            controller.Audio = go.AddComponent<AudioSource>();
            controller.Audio.loop = false;
            controller.Audio.spatialBlend = 1.0f;
            controller.Audio.minDistance = minDistance;
            controller.Audio.maxDistance = maxDistance;
            controller.Audio.volume = controller.GetAdjustedVolume();

            return controller;
        }

        public static SingleShotAudioSource Play(AudioResource audio,
                                                 AudioCategory audioType,
                                                 float volume)
        {
            var go = new GameObject("Single Shot Audio - " + audio.Id);
            go.transform.parent = GameManager.Instance.Audio.transform;

            var controller = go.AddComponent<SingleShotAudioSource>();
            controller.AudioResource = audio;
            controller.VolumeModifier = volume * audio.MaxVolume;
            controller.AudioCategory = audioType;

            controller.Audio = go.AddComponent<AudioSource>();
            controller.Audio.loop = false;
            // A spatial blend of 0 makes this overload play a 2D sound that does not depend on the
            // listener's position, unlike the overload above.
            controller.Audio.spatialBlend = 0.0f;
            controller.Audio.volume = controller.GetAdjustedVolume();

            return controller;
        }
    }
}
