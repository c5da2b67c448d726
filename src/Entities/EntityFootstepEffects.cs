/*
 * Turns footstep and landing events for characters into positional audio and spawned effect
 * prefabs, and only reacts to events close to the player camera. The inspector fields hold one
 * audio id and one prefab per character size and surface. Prepare copies them into four
 * dictionaries keyed by (size, surface material) or (size, moistness), and must run before
 * OnFootstep or OnCharacterLandedEvent, because those dictionaries stay null until then. Each
 * event first goes through GetEntityIfNear, which does a distance cutoff and an entity lookup.
 * Next a surface query sets the surface or moistness class. Audio comes from the character's own
 * AudioMap first and falls back to the size table, while effects always come from the size table;
 * footsteps then raise a character footstep event.
 */
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using UnityEngine;
using IXNOREN.Audio;
using IXNOREN.Entities.Character;
using IXNOREN.Utils;
using IXNOREN.World;

namespace IXNOREN.Entities
{
    public sealed class EntityFootstepEffects
    {
        /// <summary>
        /// Each audio field stores an id string picked from the AllAudioIds dropdown, not a loaded
        /// clip; PrepareFootstepAudioMap resolves it through the game's audio dictionary. Fields
        /// for all four sizes use the same box group name, so the inspector draws them together in
        /// one "Footstep Audio" box, with sizes told apart only by the field name.
        /// </summary>
        [BoxGroup("Footstep Audio")]
        [ValueDropdown(nameof(AllAudioIds))]
        public string AudioSmallFootstepOnWater;

        [BoxGroup("Footstep Audio")]
        [ValueDropdown(nameof(AllAudioIds))]
        public string AudioSmallFootstepOnWood;

        [BoxGroup("Footstep Audio")]
        [ValueDropdown(nameof(AllAudioIds))]
        public string AudioSmallFootstepOnStone;

        [BoxGroup("Footstep Audio")]
        [ValueDropdown(nameof(AllAudioIds))]
        public string AudioSmallFootstepOnMetal;

        [BoxGroup("Footstep Audio")]
        [ValueDropdown(nameof(AllAudioIds))]
        public string AudioSmallFootstepOnSoil;

        [BoxGroup("Footstep Audio")]
        [ValueDropdown(nameof(AllAudioIds))]
        public string AudioSmallFootstepOnSand;

        [BoxGroup("Footstep Audio")]
        [ValueDropdown(nameof(AllAudioIds))]
        public string AudioSmallFootstepOnFlesh;

        [BoxGroup("Footstep Audio")]
        [ValueDropdown(nameof(AllAudioIds))]
        public string AudioSmallFootstepOnCrystal;

        [BoxGroup("Footstep Audio")]
        [ValueDropdown(nameof(AllAudioIds))]
        public string AudioSmallFootstepOnVegetation;


        /// <summary>
        /// Landing ids are keyed by moistness, not by material: the DryLand field maps to
        /// SurfaceMoistness.Dry, WetLand to Moist and Water to ItsWater, as set up in
        /// PrepareLandingAudioMap.
        /// </summary>
        [BoxGroup("Landing Audio")]
        [ValueDropdown(nameof(AllAudioIds))]
        public string AudioSmallLandingDryLand;

        [BoxGroup("Landing Audio")]
        [ValueDropdown(nameof(AllAudioIds))]
        public string AudioSmallLandingWetLand;

        [BoxGroup("Landing Audio")]
        [ValueDropdown(nameof(AllAudioIds))]
        public string AudioSmallLandingWater;


        /// <summary>
        /// Medium-size footstep ids; they are resolved into the (Medium, material) entries of
        /// FootstepSurfaceAudioMap, in the same layout as the small-size fields above.
        /// </summary>
        [BoxGroup("Footstep Audio")]
        [ValueDropdown(nameof(AllAudioIds))]
        public string AudioMediumFootstepOnWater;

        [BoxGroup("Footstep Audio")]
        [ValueDropdown(nameof(AllAudioIds))]
        public string AudioMediumFootstepOnWood;

        [BoxGroup("Footstep Audio")]
        [ValueDropdown(nameof(AllAudioIds))]
        public string AudioMediumFootstepOnStone;

        [BoxGroup("Footstep Audio")]
        [ValueDropdown(nameof(AllAudioIds))]
        public string AudioMediumFootstepOnMetal;

        [BoxGroup("Footstep Audio")]
        [ValueDropdown(nameof(AllAudioIds))]
        public string AudioMediumFootstepOnSoil;

        [BoxGroup("Footstep Audio")]
        [ValueDropdown(nameof(AllAudioIds))]
        public string AudioMediumFootstepOnSand;

        [BoxGroup("Footstep Audio")]
        [ValueDropdown(nameof(AllAudioIds))]
        public string AudioMediumFootstepOnFlesh;

        [BoxGroup("Footstep Audio")]
        [ValueDropdown(nameof(AllAudioIds))]
        public string AudioMediumFootstepOnCrystal;

        [BoxGroup("Footstep Audio")]
        [ValueDropdown(nameof(AllAudioIds))]
        public string AudioMediumFootstepOnVegetation;


        /// <summary>
        /// Medium-size landing ids, resolved into the (Medium, moistness) entries of
        /// LandingSurfaceAudioMap.
        /// </summary>
        [BoxGroup("Landing Audio")]
        [ValueDropdown(nameof(AllAudioIds))]
        public string AudioMediumLandingDryLand;

        [BoxGroup("Landing Audio")]
        [ValueDropdown(nameof(AllAudioIds))]
        public string AudioMediumLandingWetLand;

        [BoxGroup("Landing Audio")]
        [ValueDropdown(nameof(AllAudioIds))]
        public string AudioMediumLandingWater;


        /// <summary>
        /// Large-size footstep ids, resolved into the (Large, material) entries of
        /// FootstepSurfaceAudioMap.
        /// </summary>
        [BoxGroup("Footstep Audio")]
        [ValueDropdown(nameof(AllAudioIds))]
        public string AudioLargeFootstepOnWater;

        [BoxGroup("Footstep Audio")]
        [ValueDropdown(nameof(AllAudioIds))]
        public string AudioLargeFootstepOnWood;

        [BoxGroup("Footstep Audio")]
        [ValueDropdown(nameof(AllAudioIds))]
        public string AudioLargeFootstepOnStone;

        [BoxGroup("Footstep Audio")]
        [ValueDropdown(nameof(AllAudioIds))]
        public string AudioLargeFootstepOnMetal;

        [BoxGroup("Footstep Audio")]
        [ValueDropdown(nameof(AllAudioIds))]
        public string AudioLargeFootstepOnSoil;

        [BoxGroup("Footstep Audio")]
        [ValueDropdown(nameof(AllAudioIds))]
        public string AudioLargeFootstepOnSand;

        [BoxGroup("Footstep Audio")]
        [ValueDropdown(nameof(AllAudioIds))]
        public string AudioLargeFootstepOnFlesh;

        [BoxGroup("Footstep Audio")]
        [ValueDropdown(nameof(AllAudioIds))]
        public string AudioLargeFootstepOnCrystal;

        [BoxGroup("Footstep Audio")]
        [ValueDropdown(nameof(AllAudioIds))]
        public string AudioLargeFootstepOnVegetation;


        /// <summary>
        /// Large-size landing ids; like the other landing groups they go under the shared "Landing
        /// Audio" box.
        /// </summary>
        [BoxGroup("Landing Audio")]
        [ValueDropdown(nameof(AllAudioIds))]
        public string AudioLargeLandingDryLand;

        [BoxGroup("Landing Audio")]
        [ValueDropdown(nameof(AllAudioIds))]
        public string AudioLargeLandingWetLand;

        [BoxGroup("Landing Audio")]
        [ValueDropdown(nameof(AllAudioIds))]
        public string AudioLargeLandingWater;


        /// <summary>
        /// ExtraLarge footstep ids, resolved into the (ExtraLarge, material) entries of
        /// FootstepSurfaceAudioMap.
        /// </summary>
        [BoxGroup("Footstep Audio")]
        [ValueDropdown(nameof(AllAudioIds))]
        public string AudioExtraLargeFootstepOnWater;

        [BoxGroup("Footstep Audio")]
        [ValueDropdown(nameof(AllAudioIds))]
        public string AudioExtraLargeFootstepOnWood;

        [BoxGroup("Footstep Audio")]
        [ValueDropdown(nameof(AllAudioIds))]
        public string AudioExtraLargeFootstepOnStone;

        [BoxGroup("Footstep Audio")]
        [ValueDropdown(nameof(AllAudioIds))]
        public string AudioExtraLargeFootstepOnMetal;

        [BoxGroup("Footstep Audio")]
        [ValueDropdown(nameof(AllAudioIds))]
        public string AudioExtraLargeFootstepOnSoil;

        [BoxGroup("Footstep Audio")]
        [ValueDropdown(nameof(AllAudioIds))]
        public string AudioExtraLargeFootstepOnSand;

        [BoxGroup("Footstep Audio")]
        [ValueDropdown(nameof(AllAudioIds))]
        public string AudioExtraLargeFootstepOnFlesh;

        [BoxGroup("Footstep Audio")]
        [ValueDropdown(nameof(AllAudioIds))]
        public string AudioExtraLargeFootstepOnCrystal;

        [BoxGroup("Footstep Audio")]
        [ValueDropdown(nameof(AllAudioIds))]
        public string AudioExtraLargeFootstepOnVegetation;


        /// <summary>
        /// ExtraLarge landing ids, resolved into the (ExtraLarge, moistness) entries of
        /// LandingSurfaceAudioMap.
        /// </summary>
        [BoxGroup("Landing Audio")]
        [ValueDropdown(nameof(AllAudioIds))]
        public string AudioExtraLargeLandingDryLand;

        [BoxGroup("Landing Audio")]
        [ValueDropdown(nameof(AllAudioIds))]
        public string AudioExtraLargeLandingWetLand;

        [BoxGroup("Landing Audio")]
        [ValueDropdown(nameof(AllAudioIds))]
        public string AudioExtraLargeLandingWater;


        /// <summary>
        /// Resolved footstep audio, keyed by character size and surface material. It holds 4 sizes
        /// × 9 materials = 36 entries after PrepareFootstepAudioMap, and is null before it. It
        /// serves only as the fallback when the character's own AudioMap gives no clip.
        /// </summary>
        private Dictionary<(CharacterSize size, SurfaceMaterial surface), AudioResource> FootstepSurfaceAudioMap;
        /// <summary>
        /// Resolved landing audio, keyed by character size and moistness: 4 × 3 = 12 entries after
        /// PrepareLandingAudioMap. It is the fallback behind the character's own landing clip.
        /// </summary>
        private Dictionary<(CharacterSize size, SurfaceMoistness surface), AudioResource> LandingSurfaceAudioMap;

        /// <summary>
        /// Effect prefabs are referenced directly rather than by id, so the maps store these
        /// objects unchanged. PlayFootstepVfx creates a new instance of one for every footstep that
        /// passes the distance check.
        /// </summary>
        [BoxGroup("Footstep Spawn Vfx")]
        [PrefabObjectOnly]
        public GameObject VfxSmallFootstepOnWater;

        [BoxGroup("Footstep Spawn Vfx")]
        [PrefabObjectOnly]
        public GameObject VfxSmallFootstepOnWood;

        [BoxGroup("Footstep Spawn Vfx")]
        [PrefabObjectOnly]
        public GameObject VfxSmallFootstepOnStone;

        [BoxGroup("Footstep Spawn Vfx")]
        [PrefabObjectOnly]
        public GameObject VfxSmallFootstepOnMetal;

        [BoxGroup("Footstep Spawn Vfx")]
        [PrefabObjectOnly]
        public GameObject VfxSmallFootstepOnSoil;

        [BoxGroup("Footstep Spawn Vfx")]
        [PrefabObjectOnly]
        public GameObject VfxSmallFootstepOnSand;

        [BoxGroup("Footstep Spawn Vfx")]
        [PrefabObjectOnly]
        public GameObject VfxSmallFootstepOnFlesh;

        [BoxGroup("Footstep Spawn Vfx")]
        [PrefabObjectOnly]
        public GameObject VfxSmallFootstepOnCrystal;

        [BoxGroup("Footstep Spawn Vfx")]
        [PrefabObjectOnly]
        public GameObject VfxSmallFootstepOnVegetation;


        /// <summary>
        /// Landing effect prefabs follow the audio layout: DryLand, WetLand and Water fields map to
        /// Dry, Moist and ItsWater.
        /// </summary>
        [BoxGroup("Landing Spawn Vfx")]
        [PrefabObjectOnly]
        public GameObject VfxSmallLandingDryLand;

        [BoxGroup("Landing Spawn Vfx")]
        [PrefabObjectOnly]
        public GameObject VfxSmallLandingWetLand;

        [BoxGroup("Landing Spawn Vfx")]
        [PrefabObjectOnly]
        public GameObject VfxSmallLandingWater;


        /// <summary>
        /// Medium-size footstep prefabs, stored in the (Medium, material) entries of
        /// FootstepSurfaceVfxMap.
        /// </summary>
        [BoxGroup("Footstep Spawn Vfx")]
        [PrefabObjectOnly]
        public GameObject VfxMediumFootstepOnWater;

        [BoxGroup("Footstep Spawn Vfx")]
        [PrefabObjectOnly]
        public GameObject VfxMediumFootstepOnWood;

        [BoxGroup("Footstep Spawn Vfx")]
        [PrefabObjectOnly]
        public GameObject VfxMediumFootstepOnStone;

        [BoxGroup("Footstep Spawn Vfx")]
        [PrefabObjectOnly]
        public GameObject VfxMediumFootstepOnMetal;

        [BoxGroup("Footstep Spawn Vfx")]
        [PrefabObjectOnly]
        public GameObject VfxMediumFootstepOnSoil;

        [BoxGroup("Footstep Spawn Vfx")]
        [PrefabObjectOnly]
        public GameObject VfxMediumFootstepOnSand;

        [BoxGroup("Footstep Spawn Vfx")]
        [PrefabObjectOnly]
        public GameObject VfxMediumFootstepOnFlesh;

        [BoxGroup("Footstep Spawn Vfx")]
        [PrefabObjectOnly]
        public GameObject VfxMediumFootstepOnCrystal;

        [BoxGroup("Footstep Spawn Vfx")]
        [PrefabObjectOnly]
        public GameObject VfxMediumFootstepOnVegetation;


        /// <summary>
        /// Medium-size landing prefabs, stored in the (Medium, moistness) entries of
        /// LandingSurfaceVfxMap.
        /// </summary>
        [BoxGroup("Landing Spawn Vfx")]
        [PrefabObjectOnly]
        public GameObject VfxMediumLandingDryLand;

        [BoxGroup("Landing Spawn Vfx")]
        [PrefabObjectOnly]
        public GameObject VfxMediumLandingWetLand;

        [BoxGroup("Landing Spawn Vfx")]
        [PrefabObjectOnly]
        public GameObject VfxMediumLandingWater;


        /// <summary>
        /// Large-size footstep prefabs, stored in the (Large, material) entries of
        /// FootstepSurfaceVfxMap.
        /// </summary>
        [BoxGroup("Footstep Spawn Vfx")]
        [PrefabObjectOnly]
        public GameObject VfxLargeFootstepOnWater;

        [BoxGroup("Footstep Spawn Vfx")]
        [PrefabObjectOnly]
        public GameObject VfxLargeFootstepOnWood;

        [BoxGroup("Footstep Spawn Vfx")]
        [PrefabObjectOnly]
        public GameObject VfxLargeFootstepOnStone;

        [BoxGroup("Footstep Spawn Vfx")]
        [PrefabObjectOnly]
        public GameObject VfxLargeFootstepOnMetal;

        [BoxGroup("Footstep Spawn Vfx")]
        [PrefabObjectOnly]
        public GameObject VfxLargeFootstepOnSoil;

        [BoxGroup("Footstep Spawn Vfx")]
        [PrefabObjectOnly]
        public GameObject VfxLargeFootstepOnSand;

        [BoxGroup("Footstep Spawn Vfx")]
        [PrefabObjectOnly]
        public GameObject VfxLargeFootstepOnFlesh;

        [BoxGroup("Footstep Spawn Vfx")]
        [PrefabObjectOnly]
        public GameObject VfxLargeFootstepOnCrystal;

        [BoxGroup("Footstep Spawn Vfx")]
        [PrefabObjectOnly]
        public GameObject VfxLargeFootstepOnVegetation;


        /// <summary>
        /// Large-size landing prefabs, stored in the (Large, moistness) entries of
        /// LandingSurfaceVfxMap.
        /// </summary>
        [BoxGroup("Landing Spawn Vfx")]
        [PrefabObjectOnly]
        public GameObject VfxLargeLandingDryLand;

        [BoxGroup("Landing Spawn Vfx")]
        [PrefabObjectOnly]
        public GameObject VfxLargeLandingWetLand;

        [BoxGroup("Landing Spawn Vfx")]
        [PrefabObjectOnly]
        public GameObject VfxLargeLandingWater;


        /// <summary>
        /// ExtraLarge footstep prefabs, stored in the (ExtraLarge, material) entries of
        /// FootstepSurfaceVfxMap.
        /// </summary>
        [BoxGroup("Footstep Spawn Vfx")]
        [PrefabObjectOnly]
        public GameObject VfxExtraLargeFootstepOnWater;

        [BoxGroup("Footstep Spawn Vfx")]
        [PrefabObjectOnly]
        public GameObject VfxExtraLargeFootstepOnWood;

        [BoxGroup("Footstep Spawn Vfx")]
        [PrefabObjectOnly]
        public GameObject VfxExtraLargeFootstepOnStone;

        [BoxGroup("Footstep Spawn Vfx")]
        [PrefabObjectOnly]
        public GameObject VfxExtraLargeFootstepOnMetal;

        [BoxGroup("Footstep Spawn Vfx")]
        [PrefabObjectOnly]
        public GameObject VfxExtraLargeFootstepOnSoil;

        [BoxGroup("Footstep Spawn Vfx")]
        [PrefabObjectOnly]
        public GameObject VfxExtraLargeFootstepOnSand;

        [BoxGroup("Footstep Spawn Vfx")]
        [PrefabObjectOnly]
        public GameObject VfxExtraLargeFootstepOnFlesh;

        [BoxGroup("Footstep Spawn Vfx")]
        [PrefabObjectOnly]
        public GameObject VfxExtraLargeFootstepOnCrystal;

        [BoxGroup("Footstep Spawn Vfx")]
        [PrefabObjectOnly]
        public GameObject VfxExtraLargeFootstepOnVegetation;


        /// <summary>
        /// ExtraLarge landing prefabs, stored in the (ExtraLarge, moistness) entries of
        /// LandingSurfaceVfxMap.
        /// </summary>
        [BoxGroup("Landing Spawn Vfx")]
        [PrefabObjectOnly]
        public GameObject VfxExtraLargeLandingDryLand;

        [BoxGroup("Landing Spawn Vfx")]
        [PrefabObjectOnly]
        public GameObject VfxExtraLargeLandingWetLand;

        [BoxGroup("Landing Spawn Vfx")]
        [PrefabObjectOnly]
        public GameObject VfxExtraLargeLandingWater;


        /// <summary>
        /// Footstep prefabs keyed by (size, material), 36 entries once built. An unassigned field
        /// still gets a key, and its value compares equal to null, so PlayFootstepVfx just skips
        /// it.
        /// </summary>
        private Dictionary<(CharacterSize size, SurfaceMaterial surface), GameObject> FootstepSurfaceVfxMap;
        /// <summary>
        /// Landing prefabs keyed by (size, moistness), 12 entries once built. PlayLandingVfx looks
        /// them up after its dry-zero-fall early return.
        /// </summary>
        private Dictionary<(CharacterSize size, SurfaceMoistness surface), GameObject> LandingSurfaceVfxMap;


        /// <summary>
        /// Builds all four lookup tables; the play methods dereference them, so this must run once
        /// before any event is handled. Calling it again swaps in new dictionaries built from the
        /// current field values, so it also picks up changes made to the fields since the last
        /// call.
        /// </summary>
        public void Prepare()
        {
            // The audio step reads GameManager.Instance.Audio.AudioDictionary, so the audio system
            // has to exist by the time Prepare is called.
            PrepareAudioMap();
            PrepareVfxMap();
        }


        #region Audio

        /// <summary>
        /// Builds both audio tables; each one is a fresh dictionary, so entries from an earlier
        /// call do not carry over.
        /// </summary>
        private void PrepareAudioMap()
        {
            PrepareFootstepAudioMap();
            PrepareLandingAudioMap();
        }

        /// <summary>
        /// Assigns every size and material pair through the indexer, so a repeated key would
        /// overwrite instead of throwing. The entries are resolved once here, so the play path does
        /// a dictionary lookup rather than an id lookup per footstep.
        /// </summary>
        private void PrepareFootstepAudioMap()
        {
            // A new dictionary on every call drops any earlier entries before the 36 assignments
            // below.
            FootstepSurfaceAudioMap = new Dictionary<(CharacterSize, SurfaceMaterial), AudioResource>();

            // Each id string goes through GetAudioResource at this point; whatever that call
            // returns for an unset id is stored as is and later handed to PlayAudio.
            FootstepSurfaceAudioMap[(CharacterSize.Small, SurfaceMaterial.Wood)] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioSmallFootstepOnWood);
            FootstepSurfaceAudioMap[(CharacterSize.Small, SurfaceMaterial.Stone)] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioSmallFootstepOnStone);
            FootstepSurfaceAudioMap[(CharacterSize.Small, SurfaceMaterial.Metal)] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioSmallFootstepOnMetal);
            FootstepSurfaceAudioMap[(CharacterSize.Small, SurfaceMaterial.Soil)] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioSmallFootstepOnSoil);
            FootstepSurfaceAudioMap[(CharacterSize.Small, SurfaceMaterial.Sand)] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioSmallFootstepOnSand);
            FootstepSurfaceAudioMap[(CharacterSize.Small, SurfaceMaterial.Flesh)] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioSmallFootstepOnFlesh);
            FootstepSurfaceAudioMap[(CharacterSize.Small, SurfaceMaterial.Crystal)] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioSmallFootstepOnCrystal);
            FootstepSurfaceAudioMap[(CharacterSize.Small, SurfaceMaterial.Vegetation)] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioSmallFootstepOnVegetation);
            FootstepSurfaceAudioMap[(CharacterSize.Small, SurfaceMaterial.Water)] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioSmallFootstepOnWater);


            // Medium block: the same nine materials, reading the Medium id fields.
            FootstepSurfaceAudioMap[(CharacterSize.Medium, SurfaceMaterial.Wood)] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioMediumFootstepOnWood);
            FootstepSurfaceAudioMap[(CharacterSize.Medium, SurfaceMaterial.Stone)] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioMediumFootstepOnStone);
            FootstepSurfaceAudioMap[(CharacterSize.Medium, SurfaceMaterial.Metal)] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioMediumFootstepOnMetal);
            FootstepSurfaceAudioMap[(CharacterSize.Medium, SurfaceMaterial.Soil)] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioMediumFootstepOnSoil);
            FootstepSurfaceAudioMap[(CharacterSize.Medium, SurfaceMaterial.Sand)] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioMediumFootstepOnSand);
            FootstepSurfaceAudioMap[(CharacterSize.Medium, SurfaceMaterial.Flesh)] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioMediumFootstepOnFlesh);
            FootstepSurfaceAudioMap[(CharacterSize.Medium, SurfaceMaterial.Crystal)] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioMediumFootstepOnCrystal);
            FootstepSurfaceAudioMap[(CharacterSize.Medium, SurfaceMaterial.Vegetation)] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioMediumFootstepOnVegetation);
            FootstepSurfaceAudioMap[(CharacterSize.Medium, SurfaceMaterial.Water)] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioMediumFootstepOnWater);


            // Large block: the same nine materials, reading the Large id fields.
            FootstepSurfaceAudioMap[(CharacterSize.Large, SurfaceMaterial.Wood)] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioLargeFootstepOnWood);
            FootstepSurfaceAudioMap[(CharacterSize.Large, SurfaceMaterial.Stone)] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioLargeFootstepOnStone);
            FootstepSurfaceAudioMap[(CharacterSize.Large, SurfaceMaterial.Metal)] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioLargeFootstepOnMetal);
            FootstepSurfaceAudioMap[(CharacterSize.Large, SurfaceMaterial.Soil)] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioLargeFootstepOnSoil);
            FootstepSurfaceAudioMap[(CharacterSize.Large, SurfaceMaterial.Sand)] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioLargeFootstepOnSand);
            FootstepSurfaceAudioMap[(CharacterSize.Large, SurfaceMaterial.Flesh)] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioLargeFootstepOnFlesh);
            FootstepSurfaceAudioMap[(CharacterSize.Large, SurfaceMaterial.Crystal)] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioLargeFootstepOnCrystal);
            FootstepSurfaceAudioMap[(CharacterSize.Large, SurfaceMaterial.Vegetation)] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioLargeFootstepOnVegetation);
            FootstepSurfaceAudioMap[(CharacterSize.Large, SurfaceMaterial.Water)] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioLargeFootstepOnWater);


            // ExtraLarge block: the same nine materials, reading the ExtraLarge id fields.
            FootstepSurfaceAudioMap[(CharacterSize.ExtraLarge, SurfaceMaterial.Wood)] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioExtraLargeFootstepOnWood);
            FootstepSurfaceAudioMap[(CharacterSize.ExtraLarge, SurfaceMaterial.Stone)] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioExtraLargeFootstepOnStone);
            FootstepSurfaceAudioMap[(CharacterSize.ExtraLarge, SurfaceMaterial.Metal)] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioExtraLargeFootstepOnMetal);
            FootstepSurfaceAudioMap[(CharacterSize.ExtraLarge, SurfaceMaterial.Soil)] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioExtraLargeFootstepOnSoil);
            FootstepSurfaceAudioMap[(CharacterSize.ExtraLarge, SurfaceMaterial.Sand)] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioExtraLargeFootstepOnSand);
            FootstepSurfaceAudioMap[(CharacterSize.ExtraLarge, SurfaceMaterial.Flesh)] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioExtraLargeFootstepOnFlesh);
            FootstepSurfaceAudioMap[(CharacterSize.ExtraLarge, SurfaceMaterial.Crystal)] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioExtraLargeFootstepOnCrystal);
            FootstepSurfaceAudioMap[(CharacterSize.ExtraLarge, SurfaceMaterial.Vegetation)] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioExtraLargeFootstepOnVegetation);
            FootstepSurfaceAudioMap[(CharacterSize.ExtraLarge, SurfaceMaterial.Water)] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioExtraLargeFootstepOnWater);
        }

        /// <summary>
        /// Fills the 12 landing entries, three moistness values for each of the four sizes. The
        /// moistness key is what OnCharacterLandedEvent derives from the submerged and underwater
        /// checks.
        /// </summary>
        private void PrepareLandingAudioMap()
        {
            LandingSurfaceAudioMap = new Dictionary<(CharacterSize, SurfaceMoistness), AudioResource>();

            // Small block, in the order Dry, Moist, ItsWater; the WetLand field is the one keyed
            // by Moist.
            LandingSurfaceAudioMap[(CharacterSize.Small, SurfaceMoistness.Dry)] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioSmallLandingDryLand);
            LandingSurfaceAudioMap[(CharacterSize.Small, SurfaceMoistness.Moist)] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioSmallLandingWetLand);
            LandingSurfaceAudioMap[(CharacterSize.Small, SurfaceMoistness.ItsWater)] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioSmallLandingWater);


            // Medium block, with the same Dry, Moist, ItsWater order.
            LandingSurfaceAudioMap[(CharacterSize.Medium, SurfaceMoistness.Dry)] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioMediumLandingDryLand);
            LandingSurfaceAudioMap[(CharacterSize.Medium, SurfaceMoistness.Moist)] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioMediumLandingWetLand);
            LandingSurfaceAudioMap[(CharacterSize.Medium, SurfaceMoistness.ItsWater)] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioMediumLandingWater);


            // Large block, with the same Dry, Moist, ItsWater order.
            LandingSurfaceAudioMap[(CharacterSize.Large, SurfaceMoistness.Dry)] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioLargeLandingDryLand);
            LandingSurfaceAudioMap[(CharacterSize.Large, SurfaceMoistness.Moist)] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioLargeLandingWetLand);
            LandingSurfaceAudioMap[(CharacterSize.Large, SurfaceMoistness.ItsWater)] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioLargeLandingWater);


            // ExtraLarge block, with the same Dry, Moist, ItsWater order.
            LandingSurfaceAudioMap[(CharacterSize.ExtraLarge, SurfaceMoistness.Dry)] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioExtraLargeLandingDryLand);
            LandingSurfaceAudioMap[(CharacterSize.ExtraLarge, SurfaceMoistness.Moist)] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioExtraLargeLandingWetLand);
            LandingSurfaceAudioMap[(CharacterSize.ExtraLarge, SurfaceMoistness.ItsWater)] = GameManager.Instance.Audio.AudioDictionary.GetAudioResource(AudioExtraLargeLandingWater);
        }


        #region Utils

        /// <summary>
        /// Supplies the choices for every ValueDropdown above through nameof; it is static, so the
        /// inspector reads it without an instance. It returns the list held by
        /// EditorAddressableList directly.
        /// </summary>
        private static List<string> AllAudioIds => EditorAddressableList.AudioIds;
        /// <summary>
        /// True while that id list is empty; it is computed from the current Count on each read,
        /// not cached.
        /// </summary>
        private static bool AudioIdsNotLoaded => AllAudioIds.Count == 0;

        #endregion


        #endregion


        #region Vfx

        /// <summary>
        /// Public, unlike PrepareAudioMap, so the effect tables can be rebuilt on their own without
        /// re-resolving any audio ids.
        /// </summary>
        public void PrepareVfxMap()
        {
            PrepareFootstepVfxMap();
            PrepareLandingVfxMap();
        }

        /// <summary>
        /// Copies prefab references straight from the fields; no lookup or loading happens, so this
        /// step cannot fail on a missing id.
        /// </summary>
        private void PrepareFootstepVfxMap()
        {
            // A new dictionary each call, so the 36 assignments below fully define the table.
            FootstepSurfaceVfxMap = new Dictionary<(CharacterSize, SurfaceMaterial), GameObject>();

            FootstepSurfaceVfxMap[(CharacterSize.Small, SurfaceMaterial.Water)] = VfxSmallFootstepOnWater;
            FootstepSurfaceVfxMap[(CharacterSize.Small, SurfaceMaterial.Wood)] = VfxSmallFootstepOnWood;
            FootstepSurfaceVfxMap[(CharacterSize.Small, SurfaceMaterial.Stone)] = VfxSmallFootstepOnStone;
            FootstepSurfaceVfxMap[(CharacterSize.Small, SurfaceMaterial.Metal)] = VfxSmallFootstepOnMetal;
            FootstepSurfaceVfxMap[(CharacterSize.Small, SurfaceMaterial.Soil)] = VfxSmallFootstepOnSoil;
            FootstepSurfaceVfxMap[(CharacterSize.Small, SurfaceMaterial.Sand)] = VfxSmallFootstepOnSand;
            FootstepSurfaceVfxMap[(CharacterSize.Small, SurfaceMaterial.Flesh)] = VfxSmallFootstepOnFlesh;
            FootstepSurfaceVfxMap[(CharacterSize.Small, SurfaceMaterial.Crystal)] = VfxSmallFootstepOnCrystal;
            FootstepSurfaceVfxMap[(CharacterSize.Small, SurfaceMaterial.Vegetation)] = VfxSmallFootstepOnVegetation;


            // Medium block, with the same nine materials as the Small block.
            FootstepSurfaceVfxMap[(CharacterSize.Medium, SurfaceMaterial.Water)] = VfxMediumFootstepOnWater;
            FootstepSurfaceVfxMap[(CharacterSize.Medium, SurfaceMaterial.Wood)] = VfxMediumFootstepOnWood;
            FootstepSurfaceVfxMap[(CharacterSize.Medium, SurfaceMaterial.Stone)] = VfxMediumFootstepOnStone;
            FootstepSurfaceVfxMap[(CharacterSize.Medium, SurfaceMaterial.Metal)] = VfxMediumFootstepOnMetal;
            FootstepSurfaceVfxMap[(CharacterSize.Medium, SurfaceMaterial.Soil)] = VfxMediumFootstepOnSoil;
            FootstepSurfaceVfxMap[(CharacterSize.Medium, SurfaceMaterial.Sand)] = VfxMediumFootstepOnSand;
            FootstepSurfaceVfxMap[(CharacterSize.Medium, SurfaceMaterial.Flesh)] = VfxMediumFootstepOnFlesh;
            FootstepSurfaceVfxMap[(CharacterSize.Medium, SurfaceMaterial.Crystal)] = VfxMediumFootstepOnCrystal;
            FootstepSurfaceVfxMap[(CharacterSize.Medium, SurfaceMaterial.Vegetation)] = VfxMediumFootstepOnVegetation;


            // Large block, with the same nine materials.
            FootstepSurfaceVfxMap[(CharacterSize.Large, SurfaceMaterial.Water)] = VfxLargeFootstepOnWater;
            FootstepSurfaceVfxMap[(CharacterSize.Large, SurfaceMaterial.Wood)] = VfxLargeFootstepOnWood;
            FootstepSurfaceVfxMap[(CharacterSize.Large, SurfaceMaterial.Stone)] = VfxLargeFootstepOnStone;
            FootstepSurfaceVfxMap[(CharacterSize.Large, SurfaceMaterial.Metal)] = VfxLargeFootstepOnMetal;
            FootstepSurfaceVfxMap[(CharacterSize.Large, SurfaceMaterial.Soil)] = VfxLargeFootstepOnSoil;
            FootstepSurfaceVfxMap[(CharacterSize.Large, SurfaceMaterial.Sand)] = VfxLargeFootstepOnSand;
            FootstepSurfaceVfxMap[(CharacterSize.Large, SurfaceMaterial.Flesh)] = VfxLargeFootstepOnFlesh;
            FootstepSurfaceVfxMap[(CharacterSize.Large, SurfaceMaterial.Crystal)] = VfxLargeFootstepOnCrystal;
            FootstepSurfaceVfxMap[(CharacterSize.Large, SurfaceMaterial.Vegetation)] = VfxLargeFootstepOnVegetation;


            // ExtraLarge block, with the same nine materials.
            FootstepSurfaceVfxMap[(CharacterSize.ExtraLarge, SurfaceMaterial.Water)] = VfxExtraLargeFootstepOnWater;
            FootstepSurfaceVfxMap[(CharacterSize.ExtraLarge, SurfaceMaterial.Wood)] = VfxExtraLargeFootstepOnWood;
            FootstepSurfaceVfxMap[(CharacterSize.ExtraLarge, SurfaceMaterial.Stone)] = VfxExtraLargeFootstepOnStone;
            FootstepSurfaceVfxMap[(CharacterSize.ExtraLarge, SurfaceMaterial.Metal)] = VfxExtraLargeFootstepOnMetal;
            FootstepSurfaceVfxMap[(CharacterSize.ExtraLarge, SurfaceMaterial.Soil)] = VfxExtraLargeFootstepOnSoil;
            FootstepSurfaceVfxMap[(CharacterSize.ExtraLarge, SurfaceMaterial.Sand)] = VfxExtraLargeFootstepOnSand;
            FootstepSurfaceVfxMap[(CharacterSize.ExtraLarge, SurfaceMaterial.Flesh)] = VfxExtraLargeFootstepOnFlesh;
            FootstepSurfaceVfxMap[(CharacterSize.ExtraLarge, SurfaceMaterial.Crystal)] = VfxExtraLargeFootstepOnCrystal;
            FootstepSurfaceVfxMap[(CharacterSize.ExtraLarge, SurfaceMaterial.Vegetation)] = VfxExtraLargeFootstepOnVegetation;
        }

        /// <summary>
        /// Fills the 12 landing prefab entries in the same Dry, Moist, ItsWater order as the
        /// landing audio table.
        /// </summary>
        private void PrepareLandingVfxMap()
        {
            LandingSurfaceVfxMap = new Dictionary<(CharacterSize, SurfaceMoistness), GameObject>();

            LandingSurfaceVfxMap[(CharacterSize.Small, SurfaceMoistness.Dry)] = VfxSmallLandingDryLand;
            LandingSurfaceVfxMap[(CharacterSize.Small, SurfaceMoistness.Moist)] = VfxSmallLandingWetLand;
            LandingSurfaceVfxMap[(CharacterSize.Small, SurfaceMoistness.ItsWater)] = VfxSmallLandingWater;


            // Medium block.
            LandingSurfaceVfxMap[(CharacterSize.Medium, SurfaceMoistness.Dry)] = VfxMediumLandingDryLand;
            LandingSurfaceVfxMap[(CharacterSize.Medium, SurfaceMoistness.Moist)] = VfxMediumLandingWetLand;
            LandingSurfaceVfxMap[(CharacterSize.Medium, SurfaceMoistness.ItsWater)] = VfxMediumLandingWater;


            // Large block.
            LandingSurfaceVfxMap[(CharacterSize.Large, SurfaceMoistness.Dry)] = VfxLargeLandingDryLand;
            LandingSurfaceVfxMap[(CharacterSize.Large, SurfaceMoistness.Moist)] = VfxLargeLandingWetLand;
            LandingSurfaceVfxMap[(CharacterSize.Large, SurfaceMoistness.ItsWater)] = VfxLargeLandingWater;


            // ExtraLarge block.
            LandingSurfaceVfxMap[(CharacterSize.ExtraLarge, SurfaceMoistness.Dry)] = VfxExtraLargeLandingDryLand;
            LandingSurfaceVfxMap[(CharacterSize.ExtraLarge, SurfaceMoistness.Moist)] = VfxExtraLargeLandingWetLand;
            LandingSurfaceVfxMap[(CharacterSize.ExtraLarge, SurfaceMoistness.ItsWater)] = VfxExtraLargeLandingWater;
        }

        #endregion


        #region API

        /// <summary>
        /// Handles one footstep at a world-space position. Events more than 25 units from the
        /// player camera, or whose id does not resolve to a CharacterEntity, are dropped before any
        /// surface query, sound, effect or event. Otherwise the step sound plays, an effect prefab
        /// spawns, and a footstep event is raised with the resolved surface.
        /// </summary>
        public void OnFootstep(Guid entityId, Vector3 positionWS)
        {
            // The 25-unit cutoff is measured from the camera to positionWS, not to the character.
            // A step exactly 25 units away still passes, because GetEntityIfNear only rejects
            // distances greater than the limit.
            if (!GetEntityIfNear(entityId, positionWS, 25, out CharacterEntity character, out float distance)) return;

            // Probes the surface at the step position with a 0.5 radius. The entity id is passed
            // in as well as the position.
            SurfaceInfoQuery surfaceInfo = SurfaceInfoQuery.Query(GameManager.Instance.World, positionWS, 0.5f, entityId);
            // Submersion overrides the material: for example, stone reported as underwater becomes
            // Water, so both audio and effects use the water entries for that size.
            SurfaceMaterial surfaceType = surfaceInfo.IsSurfaceUnderwater ? SurfaceMaterial.Water : surfaceInfo.SurfaceType;

            // Audio and effects get the same adjusted surface, so a step on underwater stone
            // sounds and looks like water.
            PlayFootstepAudio(character, surfaceType, positionWS);
            PlayFootstepVfx(character, surfaceType, positionWS);

            // Listeners get the adjusted surface type plus the raw underwater flag, so they can
            // still tell real water from a submerged solid surface. This fires only after the
            // distance and entity checks pass.
            GameManager.Instance.Entities.Events.TriggerCharacterFootstepEvent(entityId, positionWS, surfaceType, surfaceInfo.IsSurfaceUnderwater);
        }

        /// <summary>
        /// Picks the clip in two tiers. The character's own AudioMap comes first; if the character
        /// has no AudioMap, the null-conditional makes audio null. If the map gives no clip for
        /// this surface, the (size, surface) table is used. When neither has a clip, audio stays
        /// null and is still passed to PlayAudio.
        /// </summary>
        private void PlayFootstepAudio(CharacterEntity character, SurfaceMaterial surfaceType, Vector3 positionWS)
        {
            AudioResource audio = character.AudioMap?.GetFootstepAudio(surfaceType);

            // The fallback runs only when the per-character lookup gives null, so a character map
            // entry always wins over the size table.
            if (audio == null)
                FootstepSurfaceAudioMap.TryGetValue((character.Size, surfaceType), out audio);

            // The 25 passed here matches the 25-unit cutoff in OnFootstep; the landing call uses
            // 10 and 100 in the same argument slots, paired with its 100-unit cutoff.
            GameManager.Instance.Audio.PlayAudio(audio, AudioCategory.Effect, positionWS, 2.5f, 25);
        }

        /// <summary>
        /// Spawns nothing when the (size, surface) key is missing or its prefab is unassigned. The
        /// new instance gets no parent and no lifetime handling here; it is only moved to the step
        /// position.
        /// </summary>
        private void PlayFootstepVfx(CharacterEntity character, SurfaceMaterial surfaceType, Vector3 positionWS)
        {
            FootstepSurfaceVfxMap.TryGetValue((character.Size, surfaceType), out GameObject vfx);
            if (vfx != null)
                UnityEngine.Object.Instantiate(vfx).transform.position = positionWS;
        }


        /// <summary>
        /// Handles a landing within 100 units of the camera, four times the footstep range.
        /// fallDistance sets the sound intensity, and fallTime only decides whether a dry landing
        /// gets an effect.
        /// </summary>
        public void OnCharacterLandedEvent(Guid entityId, Vector3 positionWS, float fallTime, float fallDistance)
        {
            // The same camera-distance and CharacterEntity check as for footsteps, with a limit of
            // 100.
            if (!GetEntityIfNear(entityId, positionWS, 100, out CharacterEntity character, out float distance)) return;

            // Same 0.5 probe radius as footsteps; here only IsSurfaceUnderwater is used, the
            // material is not.
            SurfaceInfoQuery surfaceInfo = SurfaceInfoQuery.Query(GameManager.Instance.World, positionWS, 0.5f, entityId);
            // Maps fall distance onto intensity in 0.25..1: 0.25 + Clamp01(d × 0.1) × 0.75. For d
            // = 0 (or negative) it gives 0.25; d = 4 gives 0.25 + 0.4 × 0.75 = 0.55; any d of 10
            // or more gives 1.
            float intensity = 0.25f + (Mathf.Clamp01(fallDistance * 0.1f) * (1 - 0.25f));
            // The character's own submersion is checked first. A submerged character counts as
            // ItsWater whatever the surface reports. Otherwise an underwater surface counts as
            // Moist, and anything else counts as Dry.
            SurfaceMoistness moistness = character.Context.IsSubmerged ? SurfaceMoistness.ItsWater : surfaceInfo.IsSurfaceUnderwater ? SurfaceMoistness.Moist : SurfaceMoistness.Dry;

            // The landing sound always plays once the distance check passes; only the effect can
            // be skipped, by the fallTime test in PlayLandingVfx.
            PlayLandingAudio(character, moistness, positionWS, intensity);
            PlayLandingVfx(character, moistness, positionWS, intensity, fallTime);
        }

        /// <summary>
        /// Same two-tier choice as footsteps: the character's AudioMap landing clip first, then the
        /// (size, moistness) table. landingIntensity is passed through as the last PlayAudio
        /// argument.
        /// </summary>
        private void PlayLandingAudio(CharacterEntity character, SurfaceMoistness moistness, Vector3 positionWS, float landingIntensity)
        {
            AudioResource audio = character.AudioMap?.GetLandingAudio(moistness);

            if (audio == null)
                LandingSurfaceAudioMap.TryGetValue((character.Size, moistness), out audio);

            // The 100 in this call matches the 100-unit cutoff in OnCharacterLandedEvent.
            GameManager.Instance.Audio.PlayAudio(audio, AudioCategory.Effect, positionWS, 10, 100, landingIntensity);
        }

        /// <summary>
        /// Spawns the landing prefab for (size, moistness), unless the landing is dry with no fall
        /// time. Moist and ItsWater landings spawn an effect even when fallTime is zero.
        /// </summary>
        private void PlayLandingVfx(CharacterEntity character, SurfaceMoistness moistness, Vector3 positionWS, float landingIntensity, float fallTime)
        {
            // A dry landing whose fallTime MathUtils.IsZero treats as zero at a 0.0001 tolerance
            // gets no effect, though its sound has already played. For example, fallTime 0.00005
            // on dry ground skips the effect, while the same value on a Moist surface does not.
            if (moistness == SurfaceMoistness.Dry && MathUtils.IsZero(fallTime, 0.0001f)) return;

            // A missing key or an unassigned prefab leaves vfx null, and nothing is spawned.
            LandingSurfaceVfxMap.TryGetValue((character.Size, moistness), out GameObject vfx);
            if (vfx != null)
                UnityEngine.Object.Instantiate(vfx).transform.position = positionWS;
        }


        /// <summary>
        /// Filters events by distance from the player camera, then resolves the entity. character
        /// is set to null before the early return, so callers always get a defined out value. The
        /// entity lookup runs only for events within range.
        /// </summary>
        private bool GetEntityIfNear(Guid entityId, Vector3 positionWS, float maxDistance, out CharacterEntity character, out float distance )
        {
            // Measures from the event position to the camera transform, so it depends on
            // GameManager.Instance.PlayerData.PlayerCamera being set.
            distance = Vector3.Distance(positionWS, GameManager.Instance.PlayerData.PlayerCamera.transform.position);

            character = null;
            // A strict greater-than test: a distance exactly equal to maxDistance passes.
            if (distance > maxDistance) return false;

            // The as cast turns a non-character entity into null, and the method then returns
            // false, the same result as being out of range.
            character = GameManager.Instance.Entities.GetEntity(entityId) as CharacterEntity;
            return character != null;
        }

        #endregion
    }
}
