/*
 * Entry in the audio dictionary for one id, pairing that id and its integer key with the
 * addressable prefab it came from.
 */
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.Audio
{
    public sealed class AudioDictionaryData : IResourceDictionaryData
    {
        public string Id { get; set; }
        public AddressableResource<GameObject> PrefabResource { get; set; }
        public int Key;

        /// <summary>
        /// Returns whether the prefab is ready. While it is not, Id is re-read from the prefab's
        /// AudioResource whenever a game object is available, and becomes null if that component is
        /// missing.
        /// </summary>
        public bool Refresh()
        {
            if (PrefabResource == null)
            {
                return false;
            }
            if (!PrefabResource.Ready)
            {
                GameObject go = PrefabResource.GetGameObject();
                if (go != null)
                {
                    Id = go.GetComponent<AudioResource>()?.Id;
                }
            }
            return PrefabResource.Ready;
        }
    }
}
