/*
 * Builds the lookup from audio ids to addressable prefabs that carry an AudioResource component.
 * PopulateResources collects the addressable label of each AudioSet value and prepares a
 * collection for them. As each resource is loaded, AssignMappingFromResource records it under its
 * lowercased id. OnDone then numbers the entries into a list, so each entry also has an integer
 * key. String lookups lowercase the id first, and lookups by either id or key refresh the entry
 * before returning it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using IXNOREN.Utils;
using Labels = IXNOREN.Utils.Addressable.Labels;

namespace IXNOREN.Audio
{
    public sealed class AudioDictionary : ResourceMapBase<GameObject>
    {
        protected override void PopulateResources()
        {
            Logger.Info("AudioDictionary.PopulateResources");
            AudioMap = new Dictionary<string, AudioDictionaryData>();
            AudioList = new List<AudioDictionaryData>();

            // Every value of the AudioSet enum is tried, and sets whose label is null or empty are
            // skipped.
            AudioSet[] audioSets = (AudioSet[])System.Enum.GetValues(typeof(AudioSet));
            List<string> AudioAddressablePaths = new List<string>(audioSets.Length);
            for (int i = 0; i < audioSets.Length; i++)
            {
                string label = Labels.Audio.Get(audioSets[i]);
                if (!string.IsNullOrEmpty(label))
                {
                    AudioAddressablePaths.Add(label);
                }
            }
            Resources = new SimpleAddressableCollection<GameObject>(AudioAddressablePaths.ToArray());
            Resources.Prepare();
        }

        protected override bool AssignMappingFromResource(AddressableResource<GameObject> resource)
        {
            GameObject go = resource.GetGameObject();
            // A null game object, or a prefab with no AudioResource component, is rejected and
            // left unmapped.
            AudioResource audio = go?.GetComponent<AudioResource>();
            if (audio == null)
            {
                Logger.Error("AudioDictionary.AssignMappinFromResource resource labeled as audio missing AudioResource component.");
                return false;
            }
            if (string.IsNullOrEmpty(audio.Id))
            {
                Logger.Error("AudioDictionary.AssignMappinFromResource resource labeled as audio missing ID.");
                return false;
            }
            AudioDictionaryData data = new AudioDictionaryData
            {
                Id = audio.Id,
                PrefabResource = resource,
            };
            // Keys are lowercased, so ids that differ only in case collide; the first one mapped
            // keeps the slot and later ones are rejected.
            string key = audio.Id.ToLower();
            if (AudioMap.ContainsKey(key))
            {
                Logger.Error($"Duplicate key '{key}' specified in Audio Dictionary.");
                return false;
            }
            AudioMap[key] = data;
            return true;
        }

        protected override void OnDone()
        {
            base.OnDone();

            foreach (KeyValuePair<string, AudioDictionaryData> pair in AudioMap)
            {
                // Each key equals the entry's index in AudioList, which GetMetadata(int) relies
                // on; numbering follows AudioMap's enumeration order.
                pair.Value.Key = AudioList.Count;
                AudioList.Add(pair.Value);
            }
        }

        private Dictionary<string, AudioDictionaryData> AudioMap = new Dictionary<string, AudioDictionaryData>();

        private List<AudioDictionaryData> AudioList = new List<AudioDictionaryData>();

        /// <summary>
        /// Looks the id up lowercased, so lookups ignore case; unknown ids return -1.
        /// </summary>
        public int GetKey(string layerId)
        {
            string id = layerId.ToLower();
            if (AudioMap.ContainsKey(id))
            {
                return AudioMap[id].Key;
            }
            return -1;
        }

        public string GetId(int key)
        {
            AudioDictionaryData data = GetMetadata(key);
            return data?.Id;
        }

        public AudioClip GetAudioClip(string audioId)
        {
            // An unknown id makes GetPrefab return null, and the chained GetComponent call then
            // throws; GetAudioResource is the variant that returns null instead.
            return GetPrefab(audioId).GetComponent<AudioResource>().Audio;
        }

        public AudioResource GetAudioResource(string audioId)
        {
            return GetPrefab(audioId)?.GetComponent<AudioResource>();
        }

        public GameObject Instantiate(string audioId)
        {
            return GetMetadata(audioId)?.PrefabResource?.InstantiateGameObject();
        }

        public GameObject GetPrefab(string audioId)
        {
            return GetMetadata(audioId)?.PrefabResource?.GetGameObject();
        }

        public AudioDictionaryData GetMetadata(string audioId)
        {
            // Null or empty ids return null; any other id is lowercased to match the keys made in
            // AssignMappingFromResource.
            string id = audioId?.ToLower();
            if (string.IsNullOrEmpty(id) ||
                !AudioMap.ContainsKey(id))
            {
                return null;
            }
            AudioDictionaryData data = AudioMap[id];
            data.Refresh();
            return data;
        }

        public AudioDictionaryData GetMetadata(int key)
        {
            // Out-of-range keys, including the -1 that GetKey returns for unknown ids, yield null.
            if (key < 0 || key >= AudioList.Count)
            {
                return null;
            }
            AudioDictionaryData data = AudioList[key];
            data.Refresh();
            return data;
        }

        public List<string> GetAllIds()
        {
            // Returns the lowercased map keys, sorted, rather than the Id values as written on the
            // components.
            List<string> allIds = AudioMap.Keys.ToList();
            allIds.Sort();
            return allIds;
        }

        public List<AudioDictionaryData> GetAllMetadata()
        {
            return AudioMap.Values.ToList();
        }
    }
}
