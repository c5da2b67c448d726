/*
 * Plays sounds when weapons and shields are drawn or put away, and when a character begins an
 * attack swing, each only within the effect range of the audio listener. Prepare resolves the five
 * configured id strings into cached audio resources once. Each handler then prefers a sound
 * supplied by the item or the character and falls back to those cached defaults. The armed and
 * disarmed handlers share one pattern: a distance check against the listener, then an
 * item-specific sound through a null-coalescing fallback, played at the owning entity's position.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using IXNOREN.Audio;
using IXNOREN.Items;
using IXNOREN.Animation;
using IXNOREN.Utils;

namespace IXNOREN.Entities
{
    /// <summary>
    /// Each public id string has a matching private resource field. The string is the configured
    /// value, and the resource is filled only by Prepare.
    /// </summary>
    public sealed class EntityWeaponEffects
    {
        public string AudioWeaponArmed;
        AudioResource AudioWeaponArmedResource;

        public string AudioWeaponDisarmed;
        AudioResource AudioWeaponDisarmedResource;

        public string AudioShieldArmed;
        AudioResource AudioShieldArmedResource;

        public string AudioShieldDisarmed;
        AudioResource AudioShieldDisarmedResource;

        public string AudioWeaponSwing;
        AudioResource AudioWeaponSwingResource;

        /// <summary>
        /// Must run before any handler. Until then the armed, disarmed and shield fallbacks are
        /// null, so those handlers stay silent whenever the item offers no sound.
        /// </summary>
        public void Prepare()
        {
             AudioWeaponDisarmedResource = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioWeaponDisarmed);
            AudioWeaponArmedResource = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioWeaponArmed);
            AudioShieldDisarmedResource = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioShieldDisarmed);
            AudioShieldArmedResource = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioShieldArmed);
            AudioWeaponSwingResource = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioWeaponSwing);
        }

        public void OnWeaponArmed(IXNOREN.Items.WeaponItem weapon)
        {
            // Distance is measured from the owner to the audio listener, not to the camera as in
            // the struck effects. Example: an owner 51 units away exceeds the limit of 50 and is
            // skipped.
            if (Vector3.Distance(weapon.EntityOwner.transform.position, GameManager.Instance.Audio.AudioListenerPosition) > GlobalEntityEffects.MaxEffectDistance)
            {
                return;
            }
            TriggerWeaponArmedAudio(weapon);
            TriggerWeaponArmedVisuals(weapon);
        }

        void TriggerWeaponArmedAudio(IXNOREN.Items.WeaponItem weapon)
        {
            // The ?? falls back to the default only when the item has no audio map or its map
            // returns null for Unsheathed.
            var sound = weapon.AudioMap?.GetAudio(WeaponAudioType.Unsheathed) ?? AudioWeaponArmedResource;
            if (sound == null)
            {
                return;
            }
            // Played at the owner's position, with the 15-unit weapon audio range as the maximum
            // distance.
            GameManager.Instance.Audio.PlayAudio(
                sound,
                AudioCategory.Effect,
                weapon.EntityOwner.transform.position,
                1f,
                GlobalEntityEffects.MaxWeaponAudioDistance,
                1f);
        }

        void TriggerWeaponArmedVisuals(IXNOREN.Items.WeaponItem weapon)
        {

        }

        /// <summary>
        /// Same flow as OnWeaponArmed, using the Sheathed sound and the disarmed default.
        /// </summary>
        public void OnWeaponDisarmed(IXNOREN.Items.WeaponItem weapon)
        {
            if (Vector3.Distance(weapon.EntityOwner.transform.position, GameManager.Instance.Audio.AudioListenerPosition) > GlobalEntityEffects.MaxEffectDistance)
            {
                return;
            }
            TriggerWeaponDisarmedAudio(weapon);
            TriggerWeaponDisarmedVisuals(weapon);
        }

        void TriggerWeaponDisarmedAudio(IXNOREN.Items.WeaponItem weapon)
        {
            // Sheathed entry from the weapon's map, otherwise the cached weapon-disarmed default;
            // with neither, nothing plays.
            var sound = weapon.AudioMap?.GetAudio(WeaponAudioType.Sheathed) ?? AudioWeaponDisarmedResource;
            if (sound == null)
            {
                return;
            }
            GameManager.Instance.Audio.PlayAudio(
                sound,
                AudioCategory.Effect,
                weapon.EntityOwner.transform.position,
                1f,
                GlobalEntityEffects.MaxWeaponAudioDistance,
                1f);
        }

        void TriggerWeaponDisarmedVisuals(IXNOREN.Items.WeaponItem weapon)
        {

        }

        /// <summary>
        /// Shields reuse the WeaponAudioType values, Unsheathed when armed and Sheathed when
        /// disarmed, but fall back to their own default resources.
        /// </summary>
        public void OnShieldArmed(IXNOREN.Items.ShieldItem shield)
        {
            if (Vector3.Distance(shield.EntityOwner.transform.position, GameManager.Instance.Audio.AudioListenerPosition) > GlobalEntityEffects.MaxEffectDistance)
            {
                return;
            }
            TriggerShieldArmedAudio(shield);
            TriggerShieldArmedVisuals(shield);
        }

        void TriggerShieldArmedAudio(IXNOREN.Items.ShieldItem shield)
        {
            // An item map entry wins over AudioShieldArmedResource, just as for weapons.
            var sound = shield.AudioMap?.GetAudio(WeaponAudioType.Unsheathed) ?? AudioShieldArmedResource;
            if (sound == null)
            {
                return;
            }
            GameManager.Instance.Audio.PlayAudio(
                sound,
                AudioCategory.Effect,
                shield.EntityOwner.transform.position,
                1f,
                GlobalEntityEffects.MaxWeaponAudioDistance,
                1f);
        }

        void TriggerShieldArmedVisuals(IXNOREN.Items.ShieldItem shield)
        {

        }

        public void OnShieldDisarmed(IXNOREN.Items.ShieldItem shield)
        {
            if (Vector3.Distance(shield.EntityOwner.transform.position, GameManager.Instance.Audio.AudioListenerPosition) > GlobalEntityEffects.MaxEffectDistance)
            {
                return;
            }
            TriggerShieldDisarmedAudio(shield);
            TriggerShieldDisarmedVisuals(shield);
        }

        void TriggerShieldDisarmedAudio(IXNOREN.Items.ShieldItem shield)
        {
            // Sheathed entry from the shield's map, otherwise the cached shield-disarmed default.
            var sound = shield.AudioMap?.GetAudio(WeaponAudioType.Sheathed) ?? AudioShieldDisarmedResource;
            if (sound == null)
            {
                return;
            }
            GameManager.Instance.Audio.PlayAudio(
                sound,
                AudioCategory.Effect,
                shield.EntityOwner.transform.position,
                1f,
                GlobalEntityEffects.MaxWeaponAudioDistance,
                1f);
        }

        void TriggerShieldDisarmedVisuals(IXNOREN.Items.ShieldItem shield)
        {

        }

        /// <summary>
        /// Wired to the swing-begin animation event, which supplies only an entity id. The entity
        /// is looked up, must be a character, and is range-checked against the listener.
        /// </summary>
        public void OnWeaponSwing(Guid entityId)
        {
            var entity = GameManager.Instance.Entities.GetEntity(entityId) as CharacterEntity;
            if (entity == null)
            {
                return;
            }
            if (Vector3.Distance(entity.transform.position, GameManager.Instance.Audio.AudioListenerPosition) > GlobalEntityEffects.MaxEffectDistance)
            {
                return;
            }
            // Only the right-hand held slot is checked. Any missing link in the inventory chain,
            // or a non-weapon item in that slot, leaves weapon null, and the unarmed path runs.
            var weapon = entity.Inventory?.PaperDoll?.GetSlot(PaperDollSlotType.HeldRight)?.ItemInstance as WeaponItem;
            TriggerWeaponSwingAudio(weapon, entity);
            TriggerWeaponSwingVisuals(weapon, entity);
        }

        /// <summary>
        /// Three-level choice: an armed weapon with an audio map plays its Attack sound; otherwise
        /// a CharacterAudioMap component on the character plays its unarmed attack sound; otherwise
        /// the cached generic swing sound plays. Each branch returns, so only one sound plays per
        /// swing.
        /// </summary>
        void TriggerWeaponSwingAudio(WeaponItem weapon, CharacterEntity character)
        {
            // A weapon that is held but not armed fails IsArmed and falls through to the
            // character's unarmed sound.
            if (weapon != null
                && weapon.IsArmed
                && weapon.AudioMap != null)
            {
                var sound3D = weapon.AudioMap.GetAudio(WeaponAudioType.Attack);
                GameManager.Instance.Audio.PlayAudio(
                    sound3D,
                    AudioCategory.Effect,
                    character.transform.position,
                    1f,
                    GlobalEntityEffects.MaxWeaponAudioDistance,
                    1f);
                return;
            }
            // GetComponent on the character's GameObject, looked up again on every swing.
            var audio = character.GetComponent<CharacterAudioMap>();
            if (audio != null)
            {
                var sound3D = audio.GetAudio(CharacterAudioType.UnarmedAttack);
                GameManager.Instance.Audio.PlayAudio(
                    sound3D,
                    AudioCategory.Effect,
                    character.transform.position,
                    1f,
                    GlobalEntityEffects.MaxWeaponAudioDistance,
                    1f);
                return;
            }
            GameManager.Instance.Audio.PlayAudio(
                AudioWeaponSwingResource,
                AudioCategory.Effect,
                character.transform.position,
                1f,
                GlobalEntityEffects.MaxWeaponAudioDistance,
                1f);
        }

        void TriggerWeaponSwingVisuals(WeaponItem weapon, CharacterEntity character)
        {

        }

        static List<string> AllAudioIds => EditorAddressableList.AudioIds;

        static bool AudioIdsNotLoaded => AllAudioIds.Count == 0;
    }
}
