using System.Collections.Generic;
using UnityEngine;
using IXNOREN.Entities;

#if UNITY_EDITOR
using Sirenix.OdinInspector;
#endif

namespace IXNOREN.Audio
{
    public sealed class WeaponAudioMap : IXNORENBehaviour
    {
        public string Sheathed;
        public string Unsheathed;
        public string Attack;
        public string StruckWood;
        public string StruckRock;
        public string StruckMetal;
        public string StruckFlesh;

        public float MaxDistance = 20.0f;

        private Dictionary<WeaponAudioType, string> AudioMap = new Dictionary<WeaponAudioType, string>();

        private void Start()
        {
            SetAudioMap(WeaponAudioType.Sheathed, Sheathed);
            SetAudioMap(WeaponAudioType.Unsheathed, Unsheathed);
            SetAudioMap(WeaponAudioType.Attack, Attack);
            SetAudioMap(WeaponAudioType.StruckWood, StruckWood);
            SetAudioMap(WeaponAudioType.StruckRock, StruckRock);
            SetAudioMap(WeaponAudioType.StruckMetal, StruckMetal);
            SetAudioMap(WeaponAudioType.StruckFlesh, StruckFlesh);
        }

        private void SetAudioMap(WeaponAudioType type, string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return;
            }
            AudioMap[type] = id;
        }

        public string GetAudioId(WeaponAudioType type)
        {
            if (AudioMap.TryGetValue(type, out var audioId))
            {
                return audioId;
            }
            return null;
        }

        public AudioResource GetAudio(WeaponAudioType type)
        {
            var audioId = GetAudioId(type);
            if (!string.IsNullOrEmpty(audioId))
            {
                return Systems.Audio.AudioDictionary.GetAudioResource(audioId);
            }
            return null;
        }

        public AudioResource GetStrikeAudio(SurfaceMaterial struckSurface)
        {
            return struckSurface switch
            {
                SurfaceMaterial.Wood => GetAudio(WeaponAudioType.StruckWood),
                SurfaceMaterial.Stone => GetAudio(WeaponAudioType.StruckRock),
                SurfaceMaterial.Metal => GetAudio(WeaponAudioType.StruckMetal),
                SurfaceMaterial.Flesh => GetAudio(WeaponAudioType.StruckFlesh),
                _ => GetAudio(WeaponAudioType.StruckWood)
            };
        }

        private static List<string> AllAudioIds => Utils.EditorAddressableList.AudioIds;
        private static bool AudioIdsNotLoaded => AllAudioIds.Count == 0;
    }
}
