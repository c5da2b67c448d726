/*
 * Maps a character's sound slots to audio ids held in public string fields. Start copies each
 * non-empty field into the map, so lookups made before Start, or for unset slots, return null.
 * Footstep and landing sounds are chosen from surface material and moistness, then resolved
 * through the audio dictionary. The two distance fields are only stored here.
 */
using System.Collections.Generic;
using UnityEngine;
using IXNOREN.Entities;
using IXNOREN.Utils;

namespace IXNOREN.Audio
{
    public sealed class CharacterAudioMap : IXNORENBehaviour
    {
        public float FootstepDistance = 10f;
        public float CombatDistance = 20f;

        public string FootstepDirt;
        public string FootstepMetal;
        public string FootstepRock;
        public string FootstepWood;
        public string FootstepWater;

        public string UnarmedAttack;

        public string FallLandingGround;
        public string FallLandingSplash;
        public string FallLandingWet;

        /// <summary>
        /// Holds only slots with a non-empty id; Start fills it once, so later changes to the
        /// public fields are not picked up.
        /// </summary>
        Dictionary<CharacterAudioType, string> AudioMap = new Dictionary<CharacterAudioType, string>();

        void Start()
        {
            SetAudioMap(CharacterAudioType.FootstepDirt, FootstepDirt);
            SetAudioMap(CharacterAudioType.FootstepMetal, FootstepMetal);
            SetAudioMap(CharacterAudioType.FootstepRock, FootstepRock);
            SetAudioMap(CharacterAudioType.FootstepWood, FootstepWood);
            SetAudioMap(CharacterAudioType.FootstepWater, FootstepWater);
            SetAudioMap(CharacterAudioType.UnarmedAttack, UnarmedAttack);
            SetAudioMap(CharacterAudioType.FallLandingGround, FallLandingGround);
            SetAudioMap(CharacterAudioType.FallLandingSplash, FallLandingSplash);
            SetAudioMap(CharacterAudioType.FallLandingWet, FallLandingWet);
        }

        void SetAudioMap(CharacterAudioType type, string id)
        {
            // Empty ids are skipped, so an unset slot reads as absent rather than as an empty id.
            if (string.IsNullOrEmpty(id))
            {
                return;
            }
            AudioMap[type] = id;
        }

        public string GetAudioId(CharacterAudioType type)
        {
            return AudioMap.TryGetValue(type, out string audioId) ? audioId : null;
        }

        public AudioResource GetAudio(CharacterAudioType type)
        {
            string id = GetAudioId(type);
            // A missing slot returns null without querying the dictionary, and an id the
            // dictionary lacks also yields null.
            return !string.IsNullOrEmpty(id) ? Systems.Audio.AudioDictionary.GetAudioResource(id) : null;
        }

        public AudioResource GetFootstepAudio(SurfaceMaterial surface)
        {
            // Unknown is always overwritten, because every path through the switch assigns a type.
            CharacterAudioType type = CharacterAudioType.Unknown;
            switch (surface)
            {
                case SurfaceMaterial.Wood:
                    type = CharacterAudioType.FootstepWood;
                    break;

                case SurfaceMaterial.Stone:
                // Crystal uses the same rock footsteps as stone.
                case SurfaceMaterial.Crystal:
                    type = CharacterAudioType.FootstepRock;
                    break;

                case SurfaceMaterial.Metal:
                    type = CharacterAudioType.FootstepMetal;
                    break;

                case SurfaceMaterial.Water:
                    type = CharacterAudioType.FootstepWater;
                    break;

                case SurfaceMaterial.Vegetation:
                // Vegetation and any unlisted surface fall back to dirt footsteps.
                default:
                    type = CharacterAudioType.FootstepDirt;
                    break;
            }
            return GetAudio(type);
        }

        public AudioResource GetLandingAudio(SurfaceMoistness surface)
        {
            CharacterAudioType type = CharacterAudioType.Unknown;
            switch (surface)
            {
                case SurfaceMoistness.ItsWater:
                    type = CharacterAudioType.FallLandingSplash;
                    break;

                case SurfaceMoistness.Moist:
                    type = CharacterAudioType.FallLandingWet;
                    break;

                case SurfaceMoistness.Dry:
                // Dry and any unlisted moistness use the ground landing sound.
                default:
                    type = CharacterAudioType.FallLandingGround;
                    break;
            }
            return GetAudio(type);
        }

        private static List<string> AllAudioIds => EditorAddressableList.AudioIds;

        private static bool AudioIdsNotLoaded => AllAudioIds.Count == 0;
    }
}
