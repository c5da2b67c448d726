/*
 * Toggles a light between ignited and extinguished on player interaction, keeping the flag in a
 * synced bool. Each toggle enables one of two optional objects, disables the other, and plays the
 * matching sound at this position. Start reapplies only the ignited look, without sound; an unlit
 * light keeps whatever the scene set up.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
using IXNOREN.Audio;
using IXNOREN.Database;
using IXNOREN.Interactables;
using IXNOREN.Utils;

namespace IXNOREN.Entities
{
    public sealed class InteractableLightSource : IXNORENBehaviour, IInteractable, ISyncedComponent
    {
        /// <summary>
        /// Defaults to false, which is the extinguished state.
        /// </summary>
        private SyncedBool IsIgnited = new SyncedBool();

        public GameObject EnableOnIgnite;
        public GameObject EnableOnExtinguish;

        public float AudioMinDistance = 1f;
        public float AudioMaxDistance = 10f;

        [ValueDropdown("AllAudioIds")]
        public string AudioOnIgnite;
        [ValueDropdown("AllAudioIds")]
        public string AudioOnExtinguish;

        private void Start()
        {
            if (IsIgnited.Value)
            {
                // fromStart true suppresses the sound; the extinguished look is never applied
                // here.
                ToggleOnIgnite(IsIgnited.Value, true);
            }
        }

        #region Interactable
        /// <summary>
        /// Non-players are refused; each accepted call flips the flag and plays a sound.
        /// </summary>
        public bool OnInteract(Entity who, bool isPlayer)
        {
            if (!isPlayer)
            {
                return false;
            }

            IsIgnited.Value = !IsIgnited.Value;
            ToggleOnIgnite(IsIgnited.Value, false);

            return true;
        }

        /// <summary>
        /// Both objects are optional and null-checked. onIgnite true shows EnableOnIgnite and hides
        /// EnableOnExtinguish; false does the reverse.
        /// </summary>
        private void ToggleOnIgnite(bool onIgnite, bool fromStart)
        {
            if (onIgnite)
            {
                if (EnableOnIgnite != null)
                {
                    EnableOnIgnite.SetActive(true);
                }
                if (EnableOnExtinguish != null)
                {
                    EnableOnExtinguish.SetActive(false);
                }
                if (!fromStart)
                {
                    Systems.Audio.PlayAudio(AudioOnIgnite, AudioCategory.Effect, transform.position, AudioMinDistance, AudioMaxDistance);
                }
            }
            else
            {
                if (EnableOnIgnite != null)
                {
                    EnableOnIgnite.SetActive(false);
                }
                if (EnableOnExtinguish != null)
                {
                    EnableOnExtinguish.SetActive(true);
                }
                if (!fromStart)
                {
                    Systems.Audio.PlayAudio(AudioOnExtinguish, AudioCategory.Effect, transform.position, AudioMinDistance, AudioMaxDistance);
                }
            }
        }

        public bool AllowProximityInteraction()
        {
            return false;
        }

        /// <summary>
        /// Offers the opposite of the current state: Extinguish when lit, Ignite when not.
        /// </summary>
        public string GetHoverText()
        {
            if (IsIgnited.Value)
            {
                return Systems.LocalizedStrings.GetString(LocalizedStringKey.Extinguish);
            }
            return Systems.LocalizedStrings.GetString(LocalizedStringKey.Ignite);
        }

        public Color GetOutlineColor()
        {
            return Color.white;
        }

        public bool IsInteractable()
        {
            return true;
        }

        public void OnInteractHoverEnter()
        {
            // Do Nothing
        }

        public void OnInteractHoverExit()
        {
            // Do Nothing
        }

        public void OnInteractProximityEnter()
        {
            // Do Nothing
        }

        public void OnInteractProximityExit()
        {
            // Do Nothing
        }

        #endregion Interactable

        #region Odin
        /// <summary>
        /// Editor audio id list for the two audio dropdowns; AudioIdsNotLoaded is true while it is
        /// empty.
        /// </summary>
        private static List<string> AllAudioIds => EditorAddressableList.AudioIds;
        private static bool AudioIdsNotLoaded => AllAudioIds.Count == 0;
        #endregion Odin
    }
}
