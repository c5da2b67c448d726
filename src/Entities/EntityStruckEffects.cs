/*
 * Turns physical-damage health changes into hit sounds and impact particle effects near the
 * player. A health-modified handler sorts each event into a blocked strike (amount near zero) or a
 * damaging strike (negative amount). Both paths drop events farther than the effect range from the
 * player camera. Blocked strikes play one fixed sound and spawn one prefab, attached to the
 * blocker's shield when there is one. Damaging strikes resolve the struck surface, then pick a
 * sound keyed by that surface and a prefab keyed by striker and struck surface. Prepare must run
 * before any handler, because both lookup tables it builds start out null.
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
    /// A plain class, not a component: its public fields are configured through the
    /// GlobalEntityEffects instance that holds it, and its dictionaries are built from those fields
    /// at runtime.
    /// </summary>
    public sealed class EntityStruckEffects
    {
        /// <summary>
        /// Audio ids for the audio dictionary. The blocked id is played directly by id, while the
        /// surface ids are resolved into StruckSurfaceAudioMap by PrepareAudioMap.
        /// </summary>
        public string AudioStruckBlocked;
        public string AudioStruckWood;
        public string AudioStruckStone;
        public string AudioStruckMetal;
        public string AudioStruckSoil;
        public string AudioStruckSand;
        public string AudioStruckFlesh;
        public string AudioStruckCrystal;
        public string AudioStruckVegetation;
        /// <summary>
        /// Fallback struck sound for each struck surface, used when the weapon gives no strike
        /// sound of its own. It holds eight entries, one per surface id field above.
        /// </summary>
        Dictionary<SurfaceMaterial, AudioResource> StruckSurfaceAudioMap;

        /// <summary>
        /// Only the blocked prefab stands alone. The sixteen others cover every pairing of Wood,
        /// Stone, Metal and Flesh as striker and struck, named striker first.
        /// </summary>
        public GameObject VfxImpactBlockedPrefab;
        public GameObject VfxWoodStruckWoodPrefab;
        public GameObject VfxStoneStruckWoodPrefab;
        public GameObject VfxMetalStruckWoodPrefab;
        public GameObject VfxFleshStruckWoodPrefab;
        public GameObject VfxWoodStruckStonePrefab;
        public GameObject VfxStoneStruckStonePrefab;
        public GameObject VfxMetalStruckStonePrefab;
        public GameObject VfxFleshStruckStonePrefab;
        public GameObject VfxWoodStruckMetalPrefab;
        public GameObject VfxStoneStruckMetalPrefab;
        public GameObject VfxMetalStruckMetalPrefab;
        public GameObject VfxFleshStruckMetalPrefab;
        public GameObject VfxWoodStruckFleshPrefab;
        public GameObject VfxStoneStruckFleshPrefab;
        public GameObject VfxMetalStruckFleshPrefab;
        public GameObject VfxFleshStruckFleshPrefab;
        /// <summary>
        /// Keyed by (striker, struck). Surfaces outside those four have no entry, so hits on Soil,
        /// Sand, Crystal or Vegetation spawn no particle effect, though they can still play a
        /// sound.
        /// </summary>
        Dictionary<(SurfaceMaterial Striker, SurfaceMaterial Struck), GameObject> StruckSurfaceVfxMap;

        /// <summary>
        /// Builds both lookup tables, which the handlers read with TryGetValue, so a health event
        /// handled before this runs would hit a null dictionary. Calling it again rebuilds the
        /// tables from the current field values.
        /// </summary>
        public void Prepare()
        {
            PrepareAudioMap();
            PrepareVfxMap();
        }

        void PrepareAudioMap()
        {
            // A fresh dictionary on each call, so ids changed since an earlier call take effect.
            // Whatever GetAudioResource returns is stored under its key as is.
            StruckSurfaceAudioMap = new Dictionary<SurfaceMaterial, AudioResource>();
            StruckSurfaceAudioMap[SurfaceMaterial.Wood] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioStruckWood);
            StruckSurfaceAudioMap[SurfaceMaterial.Stone] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioStruckStone);
            StruckSurfaceAudioMap[SurfaceMaterial.Metal] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioStruckMetal);
            StruckSurfaceAudioMap[SurfaceMaterial.Soil] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioStruckSoil);
            StruckSurfaceAudioMap[SurfaceMaterial.Sand] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioStruckSand);
            StruckSurfaceAudioMap[SurfaceMaterial.Flesh] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioStruckFlesh);
            StruckSurfaceAudioMap[SurfaceMaterial.Crystal] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioStruckCrystal);
            StruckSurfaceAudioMap[SurfaceMaterial.Vegetation] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioStruckVegetation);
        }

        void PrepareVfxMap()
        {
            // The indexer stores an unassigned prefab field as a null value, which is why
            // TriggerOnStruckVisuals checks for a null prefab as well as for a missing key.
            StruckSurfaceVfxMap = new Dictionary<(SurfaceMaterial, SurfaceMaterial), GameObject>();
            StruckSurfaceVfxMap[(SurfaceMaterial.Wood, SurfaceMaterial.Wood)] = VfxWoodStruckWoodPrefab;
            StruckSurfaceVfxMap[(SurfaceMaterial.Stone, SurfaceMaterial.Wood)] = VfxStoneStruckWoodPrefab;
            StruckSurfaceVfxMap[(SurfaceMaterial.Metal, SurfaceMaterial.Wood)] = VfxMetalStruckWoodPrefab;
            StruckSurfaceVfxMap[(SurfaceMaterial.Flesh, SurfaceMaterial.Wood)] = VfxFleshStruckWoodPrefab;
            StruckSurfaceVfxMap[(SurfaceMaterial.Wood, SurfaceMaterial.Stone)] = VfxWoodStruckStonePrefab;
            StruckSurfaceVfxMap[(SurfaceMaterial.Stone, SurfaceMaterial.Stone)] = VfxStoneStruckStonePrefab;
            StruckSurfaceVfxMap[(SurfaceMaterial.Metal, SurfaceMaterial.Stone)] = VfxMetalStruckStonePrefab;
            StruckSurfaceVfxMap[(SurfaceMaterial.Flesh, SurfaceMaterial.Stone)] = VfxFleshStruckStonePrefab;
            StruckSurfaceVfxMap[(SurfaceMaterial.Wood, SurfaceMaterial.Metal)] = VfxWoodStruckMetalPrefab;
            StruckSurfaceVfxMap[(SurfaceMaterial.Stone, SurfaceMaterial.Metal)] = VfxStoneStruckMetalPrefab;
            StruckSurfaceVfxMap[(SurfaceMaterial.Metal, SurfaceMaterial.Metal)] = VfxMetalStruckMetalPrefab;
            StruckSurfaceVfxMap[(SurfaceMaterial.Flesh, SurfaceMaterial.Metal)] = VfxFleshStruckMetalPrefab;
            StruckSurfaceVfxMap[(SurfaceMaterial.Wood, SurfaceMaterial.Flesh)] = VfxWoodStruckFleshPrefab;
            StruckSurfaceVfxMap[(SurfaceMaterial.Stone, SurfaceMaterial.Flesh)] = VfxStoneStruckFleshPrefab;
            StruckSurfaceVfxMap[(SurfaceMaterial.Metal, SurfaceMaterial.Flesh)] = VfxMetalStruckFleshPrefab;
            StruckSurfaceVfxMap[(SurfaceMaterial.Flesh, SurfaceMaterial.Flesh)] = VfxFleshStruckFleshPrefab;
        }

        /// <summary>
        /// Entry point wired to the entity health event. Non-physical damage is ignored; after
        /// that, the size and sign of amount pick the path, and a positive amount, such as healing,
        /// does nothing.
        /// </summary>
        public void
        OnEntityHealthModified(Guid entityId, float amount, StatModificationDescriptor descriptor)
        {
            if (!descriptor.DamageType.IsPhysicalDamage())
            {
                return;
            }
            // Compared with a 0.0001 tolerance rather than exact equality. An amount that passes
            // goes to the blocked path and stops here.
            if (MathUtils.IsZero(amount, .0001f))
            {
                OnEntityStrikeBlocked(
                    descriptor.TargetEntity, descriptor.SourceEntity, descriptor.SourceItem,
                    descriptor.Point, descriptor.Normal, descriptor.HitBox
                );
                return;
            }
            // Only a loss of health reaches the damage path. For example, -12 gets struck effects
            // and +12 gets none.
            if (amount < 0f)
            {
                OnEntityStrikeDamage(
                    descriptor.TargetEntity, descriptor.SourceEntity, descriptor.SourceItem,
                    descriptor.Point, descriptor.Normal, descriptor.HitBox
                );
            }
        }

        /// <summary>
        /// Culls by distance to the player camera. If the struck entity is a character that is
        /// currently blocking, the effect moves onto its shield, or, with no equipped shield
        /// instance, to its right-hand position.
        /// </summary>
        void OnEntityStrikeBlocked(Guid struckEntityId, Guid strikerEntityId, Guid weaponId, Vector3 point, Vector3 normal, EntityHitBox hitbox)
        {
            // Example: a hit 60 units from the camera exceeds MaxEffectDistance of 50, so neither
            // the sound nor the effect plays.
            if (Vector3.Distance(point, GameManager.Instance.PlayerData.PlayerCamera.transform.position) > GlobalEntityEffects.MaxEffectDistance)
            {
                return;
            }
            // The cast gives null for non-character entities, and then the event's point and
            // normal are used unchanged.
            var struckEntity = GameManager.Instance.Entities.GlobalEntityTracker.Get(struckEntityId) as CharacterEntity;
            Transform parentTransform = null;
            // parentTransform stays null unless a shield instance exists. TriggerOnBlockedVisuals
            // uses that to choose between attached and world placement.
            if (struckEntity != null && struckEntity.Context.IsBlocking)
            {
                var shield = struckEntity?.Inventory?.PaperDoll?.GetEquippedShield();
                var instance = shield?.EquippedInstance;
                if (instance != null)
                {
                    parentTransform = instance.transform;
                }
                else
                {
                    // Fallback when blocking without a shield object: the rig's right hand
                    // replaces the hit point for both the sound and the effect. If the rig has no
                    // such part, the original point is kept.
                    var handRight = struckEntity.Animator.GetRigPart(RigKey.HandRight);
                    if (handRight != null)
                    {
                        point = handRight.position;
                    }
                }
            }
            // The sound is played at point even when the effect is parented to the shield, so with
            // a shield the sound stays at the reported hit point.
            TriggerOnBlockedAudio(point);
            TriggerOnBlockedVisuals(parentTransform, point, normal);
        }

        /// <summary>
        /// Plays by id string rather than by a resolved resource, using the shared weapon audio
        /// minimum and maximum distances of 1 and 15.
        /// </summary>
        void TriggerOnBlockedAudio(Vector3 point)
        {
            GameManager.Instance.Audio.PlayAudio
            (
                AudioStruckBlocked,
                AudioCategory.Effect,
                point,
                minDistance: GlobalEntityEffects.MinWeaponAudioDistance,
                maxDistance: GlobalEntityEffects.MaxWeaponAudioDistance
            );
        }

        /// <summary>
        /// Nothing spawns when no blocked prefab is assigned.
        /// </summary>
        void TriggerOnBlockedVisuals(Transform parentTransform, Vector3 point, Vector3 normal)
        {
            if (VfxImpactBlockedPrefab == null)
            {
                return;
            }
            var instance = GameObject.Instantiate(VfxImpactBlockedPrefab);
            if (parentTransform != null)
            {
                // A parented instance follows the shield as it moves. It is offset 0.1 along the
                // shield's up direction, written as a local position, and returns before any
                // rotation is set.
                instance.transform.parent = parentTransform;
                instance.transform.localPosition = parentTransform.up * 0.1f;
                return;
            }
            // World placement: moved 0.1 off the surface along the normal and turned to face along
            // the normal.
            instance.transform.position = point + (normal * 0.1f);
            instance.transform.LookAt(instance.transform.position + normal);
        }

        /// <summary>
        /// Culls by camera distance and resolves the entities and the weapon by id from the global
        /// trackers. It then needs a struck surface with both type and hardness set before it plays
        /// anything.
        /// </summary>
        void OnEntityStrikeDamage(Guid struckEntityId, Guid strikerEntityId, Guid weaponId, Vector3 point, Vector3 normal, EntityHitBox hitbox)
        {
            if (Vector3.Distance(point, GameManager.Instance.PlayerData.PlayerCamera.transform.position) > GlobalEntityEffects.MaxEffectDistance)
            {
                return;
            }
            var struckEntity = GameManager.Instance.Entities.GlobalEntityTracker.Get(struckEntityId);
            var strikerEntity = GameManager.Instance.Entities.GlobalEntityTracker.Get(strikerEntityId);
            // The cast leaves weapon null for unarmed strikes or non-weapon items, and the audio
            // step then relies only on the surface table.
            var weapon = GameManager.Instance.Items.GlobalItemTracker.Get(weaponId) as WeaponItem;
            GetSourceDamageType(strikerEntity, weapon);
            var struckSurface = GetStruckSurface(struckEntity, hitbox);
            var strikerSurface = GetStrikerSurface(strikerEntity, weapon);
            // Entities that give no struck surface type or no hardness, after hitbox overrides,
            // get no struck effects at all.
            if (struckSurface.Type == SurfaceMaterial.None || struckSurface.Hardness == SurfaceHardness.None)
            {
                return;
            }
            TriggerOnStruckAudio(weapon, struckSurface.Type, point);
            TriggerOnStruckVisuals(strikerSurface.Type, struckSurface.Type, point, normal);
        }

        /// <summary>
        /// Order of precedence: no striker gives None, a weapon's damage type wins next, then a
        /// character's unarmed type, and otherwise None.
        /// </summary>
        DamageType GetSourceDamageType(Entity strikerEntity, WeaponItem weapon)
        {
            if (strikerEntity == null)
            {
                return DamageType.None;
            }
            if (weapon != null)
            {
                return weapon.DamageType;
            }
            var character = strikerEntity as CharacterEntity;
            if (character != null)
            {
                return character.UnarmedDamageType;
            }
            return DamageType.None;
        }

        (SurfaceMaterial Type, SurfaceHardness Hardness) GetStruckSurface(Entity struckEntity, EntityHitBox hitbox)
        {
            // With no struck entity there is nothing to read, so both parts come back as None,
            // which makes the caller stop.
            if (struckEntity == null)
            {
                return (SurfaceMaterial.None, SurfaceHardness.None);
            }
            // Each hitbox override replaces the entity's value independently, only when it is not
            // None. Example: SurfaceOverride Metal with HardnessOverride None on a Flesh entity
            // gives Metal with the entity's own hardness.
            var type = hitbox.SurfaceOverride != SurfaceMaterial.None ? hitbox.SurfaceOverride : struckEntity.SurfaceType;
            var hardness = hitbox.HardnessOverride != SurfaceHardness.None ? hitbox.HardnessOverride : struckEntity.SurfaceHardness;
            return (type, hardness);
        }

        (SurfaceMaterial Type, SurfaceHardness Hardness) GetStrikerSurface(Entity strikerEntity, WeaponItem weapon)
        {
            return (SurfaceMaterial.Stone, SurfaceHardness.Medium);
        }

        /// <summary>
        /// The weapon's own strike sound for this surface takes priority, and the per-surface table
        /// fills in only when that is null. A surface missing from the table ends the method
        /// silently.
        /// </summary>
        void TriggerOnStruckAudio(WeaponItem weapon, SurfaceMaterial struckSurfaceType, Vector3 point)
        {
            var sound = weapon?.AudioMap?.GetStrikeAudio(struckSurfaceType);
            // Short-circuit order matters: TryGetValue runs only when sound is null, and it
            // overwrites sound with the table entry.
            if (sound == null && !StruckSurfaceAudioMap.TryGetValue(struckSurfaceType, out sound))
            {
                return;
            }
            GameManager.Instance.Audio.PlayAudio
            (
                sound,
                AudioCategory.Effect,
                point,
                minDistance: GlobalEntityEffects.MinWeaponAudioDistance,
                maxDistance: GlobalEntityEffects.MaxWeaponAudioDistance
            );
        }

        /// <summary>
        /// Looked up by the striker and struck surface pair. A missing pair or an unassigned prefab
        /// spawns nothing.
        /// </summary>
        void TriggerOnStruckVisuals(SurfaceMaterial strikerSurface, SurfaceMaterial struckSurface, Vector3 point, Vector3 normal)
        {
            if (!StruckSurfaceVfxMap.TryGetValue((strikerSurface, struckSurface), out var vfxPrefab) || vfxPrefab == null)
            {
                return;
            }
            var instance = GameObject.Instantiate(vfxPrefab);
            // Offset 0.25 along the normal, further out than the 0.1 used for blocks. No LookAt is
            // applied, so the instance keeps the rotation it was instantiated with.
            instance.transform.position = point + (normal * 0.25f);
        }

        static List<string> AllAudioIds => EditorAddressableList.AudioIds;

        static bool AudioIdsNotLoaded => AllAudioIds.Count == 0;
    }
}
