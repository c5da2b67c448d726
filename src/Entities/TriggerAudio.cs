/*
 * Plays configured sounds on an entity's spawn, destruction or collision. Each entry names the
 * event, the audio id, distances, volume and whether it fires once. Each handler plays matching
 * entries, drops the one-shot ones, and removes the component once no entries remain. The list is
 * edited on this instance at run time, so a fired one-shot entry does not fire again here.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
using IXNOREN.Audio;
using IXNOREN.Entities;
using IXNOREN.Utils;

namespace IXNOREN.Entities
{
    public sealed class TriggerAudio : EntityBehaviour
    {
        [Serializable]
        public sealed class TriggeredAudioEvent
        {
            public AudioTriggerEvent Event;
            [ValueDropdown("AllAudioIds")]
            public string Audio;
            /// <summary>
            /// Collision entries fire only when the reported magnitude is at or above this,
            /// compared by enum value.
            /// </summary>
            public CollisionMagnitudeType CollisionThreshold = CollisionMagnitudeType.Medium;

            public float MinDistance = 1f;
            public float MaxDistance = 20f;
            public float VolumeModifier = 1f;
            public bool TriggerOnce = true;

            #region Odin
            private static List<string> AllAudioIds => EditorAddressableList.AudioIds;
            private static bool AudioIdsNotLoaded => AllAudioIds.Count == 0;
            #endregion Odin
        }
        public enum AudioTriggerEvent
        {
            OnSpawn = 0,
            OnDestroy = 1,
            OnCollision = 2,
        }

        [OdinSerialize]
        public List<TriggeredAudioEvent> AudioTriggers = new List<TriggeredAudioEvent>();
        public AudioCategory AudioType = AudioCategory.Effect;

        public override void OnEntitySpawned(bool firstSpawn)
        {
            base.OnEntitySpawned(firstSpawn);
            // Removals are collected and applied after the loop because removing from a List
            // during foreach throws.
            List<TriggeredAudioEvent> removed = new List<TriggeredAudioEvent>();
            foreach (TriggeredAudioEvent trigger in AudioTriggers)
            {
                if (trigger.Event == AudioTriggerEvent.OnSpawn)
                {
                    // OnSpawn sounds play only on spawns after the first; on the first spawn they
                    // are removed unplayed, whatever TriggerOnce says.
                    if (!firstSpawn)
                    {
                        TriggerAudioClip(trigger);
                    }
                    if (trigger.TriggerOnce || firstSpawn)
                    {
                        removed.Add(trigger);
                    }
                }
            }
            foreach (TriggeredAudioEvent trigger in removed)
            {
                AudioTriggers.Remove(trigger);
            }
            // With nothing left to trigger, the component removes itself. This also happens on a
            // first spawn when only OnSpawn entries exist.
            if (AudioTriggers.Count == 0)
            {
                Destroy(this);
            }
        }

        public override void OnEntityDestroyed()
        {
            base.OnEntityDestroyed();
            List<TriggeredAudioEvent> removed = new List<TriggeredAudioEvent>();
            foreach (TriggeredAudioEvent trigger in AudioTriggers)
            {
                if (trigger.Event == AudioTriggerEvent.OnDestroy)
                {
                    TriggerAudioClip(trigger);
                    if (trigger.TriggerOnce)
                    {
                        removed.Add(trigger);
                    }
                }
            }
            foreach (TriggeredAudioEvent trigger in removed)
            {
                AudioTriggers.Remove(trigger);
            }
            if (AudioTriggers.Count == 0)
            {
                Destroy(this);
            }
        }

        public override void OnEntityCollision(Collision collision, CollisionMagnitudeType magnitude)
        {
            base.OnEntityCollision(collision, magnitude);
            List<TriggeredAudioEvent> removed = new List<TriggeredAudioEvent>();
            foreach (TriggeredAudioEvent trigger in AudioTriggers)
            {
                // For example, a Medium threshold fires for magnitudes whose enum value is at
                // least Medium's.
                if (trigger.Event == AudioTriggerEvent.OnCollision && trigger.CollisionThreshold <= magnitude)
                {
                    TriggerAudioClip(trigger);
                    if (trigger.TriggerOnce)
                    {
                        removed.Add(trigger);
                    }
                }
            }
            foreach (TriggeredAudioEvent trigger in removed)
            {
                AudioTriggers.Remove(trigger);
            }
            if (AudioTriggers.Count == 0)
            {
                Destroy(this);
            }
        }

        private void TriggerAudioClip(TriggeredAudioEvent trigger)
        {
            // Resolves the id to a resource, then plays it with the component-wide AudioType at
            // the entity's position.
            AudioResource audioResource = Systems.Audio.AudioDictionary.GetAudioResource(trigger.Audio);
            Systems.Audio.PlayAudio(audioResource, AudioType, transform.position, trigger.MinDistance, trigger.MaxDistance, trigger.VolumeModifier);
        }
    }
}
