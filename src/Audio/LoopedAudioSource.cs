using NotNull = JetBrains.Annotations.NotNullAttribute;
using System;
using System.Collections.Generic;
using UnityEngine;
using IXNOREN.Utils;

#if UNITY_EDITOR
using Sirenix.OdinInspector;
#endif

namespace IXNOREN.Audio
{
    public sealed class LoopedAudioSource : AudioSourceController
    {
        public string AudioResourceId;

        public float MinDistance = 1.0f;
        public float MaxDistance = 20.0f;

        public override bool ShouldThrottle => true;
        public override float ThrottleWait => 1.0f;

        private AudioResource AudioResource { get; set; }

        private Func<float> VolumeCallback;

        protected override void Start()
        {
            base.Start();

            if (AudioResource == null)
            {
                AudioResource = Systems.Audio.AudioDictionary.GetAudioResource(AudioResourceId);
                VolumeModifier *= AudioResource.MaxVolume;

                Audio = this.gameObject.AddComponent<AudioSource>();
                Audio.loop = true;
                Audio.clip = AudioResource.SelectRandomClip();
                Audio.spatialBlend = 1.0f;
                Audio.minDistance = MinDistance;
                Audio.maxDistance = MaxDistance;
                Audio.volume = GetAdjustedVolume();
            }

            PlayIfNearby();
        }

        private void Update()
        {
            if (VolumeCallback != null)
            {
                VolumeModifier = VolumeCallback();
                VolumeModifier *= AudioResource.MaxVolume;
                Audio.volume = GetAdjustedVolume();
            }

            if (IsThrottled())
            {
                return;
            }

            PlayIfNearby();
        }

        private void PlayIfNearby()
        {
            if (Systems.Audio.DistanceToAudioListener(transform.position) >= MaxDistance * 2.0f)
            {
                if (Audio.isPlaying)
                {
                    Audio.Stop();
                    return;
                }
            }
            else
            {
                if (!Audio.isPlaying)
                {
                    Audio.Play();
                }
            }
        }

        public static LoopedAudioSource Play(AudioResource audio,
                                             AudioCategory audioType,
                                             Vector3? positionWS,
                                             Transform parent,
                                             float minDistance,
                                             float maxDistance,
                                             float volume,
                                             Func<float> volumeCallback)
        {
            var go = new GameObject("Looped Audio - " + audio.Id);
            go.transform.parent = parent ?? GameManager.Instance.Audio.transform;

            if (positionWS != null)
            {
                go.transform.position = positionWS.Value;
            }
            else
            {
                go.transform.localPosition = Vector3.zero;
            }

            var controller = go.AddComponent<LoopedAudioSource>();
            controller.AudioResourceId = audio.Id;
            controller.AudioResource = audio;
            controller.VolumeModifier = volume * audio.MaxVolume;
            controller.AudioCategory = audioType;
            controller.VolumeCallback = volumeCallback;
            controller.MinDistance = minDistance;
            controller.MaxDistance = maxDistance;

            controller.Audio = go.AddComponent<AudioSource>();
            controller.Audio.loop = true;
            controller.Audio.spatialBlend = 1.0f;
            controller.Audio.minDistance = minDistance;
            controller.Audio.maxDistance = maxDistance;
            controller.Audio.volume = controller.GetAdjustedVolume();
            controller.Audio.clip = audio.SelectRandomClip();

            return controller;
        }

        private static List<string> AllAudioIds => Utils.EditorAddressableList.AudioIds;
        private static bool AudioIdsNotLoaded => AllAudioIds.Count == 0;
    }
}
