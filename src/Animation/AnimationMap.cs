using System.Collections.Generic;
using Sirenix.Serialization;
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.Animation
{
    /// <summary>
    /// Holds a mapping of animation clips to their keys.
    /// </summary>
    public class AnimationMap : IXNORENBehaviour
    {
        /// <summary>
        /// The path to the generic T-Pose animation.
        /// </summary>
        private static readonly string TPosePath = "Animations/Humanoid/General/T-Pose";

        /// <summary>
        /// Used to lazy load the T-Pose only once.
        /// </summary>
        private static AnimationClip TPoseClip = null;

        /// <summary>
        /// The mapping of keys to clips for this entity.
        /// </summary>
        [OdinSerialize]
        public Dictionary<AnimationKey, AnimationClip> AnimationClips = new Dictionary<AnimationKey, AnimationClip>();

        /// <summary>
        /// Gets the AnimancerClip that corresponds to the given key, if present.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>An AnimancerClip if a valid key/clip pairing can be found, null otherwise.</returns>
        public AnimationClip GetClip(AnimationKey key)
        {
            AnimationClip clip;
            // Null-valued entries count as missing here, like absent keys.
            if (AnimationClips.TryGetValue(key, out clip) && clip != null)
            {
                return clip;
            }
            else
            {
                // A missing or null clip is replaced and stored as the T-pose, so later calls
                // return it straight away and HasClip reports false.
                AnimationClips[key] = GetTPose();
                return AnimationClips[key];
            }
        }

        /// <summary>
        /// Checks if a valid clip exists for the given key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>True if valid, false otherwise.</returns>
        public bool HasClip(AnimationKey key)
        {
            // A T-pose placeholder counts as no clip, so this tells real mappings apart from
            // defaults.
            return AnimationClips.TryGetValue(key, out var clip) && (clip != null && clip != GetTPose());
        }

        /// <summary>
        /// Retrieves the t-pose animation, attempting to load it if not already done so.
        /// </summary>
        public static AnimationClip GetTPose()
        {
            // Loaded once and shared by all maps; a failed load is tried again on the next call.
            if (TPoseClip == null)
            {
                TPoseClip = Resources.Load<AnimationClip>(TPosePath);
            }
            return TPoseClip;
        }

        /// <summary>
        /// Clears the animation map.
        /// </summary>
        private void ClearAllKeys()
        {
            AnimationClips.Clear();
        }

        /// <summary>
        /// Populates the animation lookup with common humanoid keys.
        /// </summary>
        public void PopulateCommonHumanoidKeys()
        {
            // Adds T-pose placeholders for standard humanoid keys, keeping clips already assigned.
            TryAddKeys(AnimationKey.StandingIdle,
                       AnimationKey.SitDownMedium,
                       AnimationKey.SitIdleMedium,
                       AnimationKey.SitStandMedium,
                       AnimationKey.SitDownGround,
                       AnimationKey.SitIdleGround,
                       AnimationKey.SitStandGround,
                       AnimationKey.StaggerUnarmed,
                       AnimationKey.StaggerOneHanded,
                       AnimationKey.StaggerTwoHanded,
                       AnimationKey.DazedUnarmed,
                       AnimationKey.DazedOneHanded,
                       AnimationKey.DazedTwoHanded,
                       AnimationKey.WalkingForward,
                       AnimationKey.WalkingBackward,
                       AnimationKey.WalkingLeft,
                       AnimationKey.WalkingRight,
                       AnimationKey.RunningForward,
                       AnimationKey.RunningBackward,
                       AnimationKey.RunningLeft,
                       AnimationKey.RunningRight,
                       AnimationKey.SprintingForward,
                       AnimationKey.SprintingLeft,
                       AnimationKey.SprintingRight,
                       AnimationKey.SwimmingIdle,
                       AnimationKey.SwimmingForward,
                       AnimationKey.SwimmingBackward,
                       AnimationKey.SwimmingLeft,
                       AnimationKey.SwimmingRight,
                       AnimationKey.JumpStart,
                       AnimationKey.JumpMidAir,
                       AnimationKey.Falling,
                       AnimationKey.Landing,
                       AnimationKey.WalkingForwardArmed1H,
                       AnimationKey.WalkingBackwardArmed1H,
                       AnimationKey.WalkingLeftArmed1H,
                       AnimationKey.WalkingRightArmed1H,
                       AnimationKey.RunningForwardArmed1H,
                       AnimationKey.RunningBackwardArmed1H,
                       AnimationKey.RunningLeftArmed1H,
                       AnimationKey.RunningRightArmed1H,
                       AnimationKey.WalkingForwardArmed2H,
                       AnimationKey.WalkingBackwardArmed2H,
                       AnimationKey.WalkingLeftArmed2H,
                       AnimationKey.WalkingRightArmed2H,
                       AnimationKey.RunningForwardArmed2H,
                       AnimationKey.RunningBackwardArmed2H,
                       AnimationKey.RunningLeftArmed2H,
                       AnimationKey.RunningRightArmed2H,
                       AnimationKey.StrafeLeft,
                       AnimationKey.StrafeRight,
                       AnimationKey.Equipping,
                       AnimationKey.IdleArmedOneHanded,
                       AnimationKey.IdleArmedTwoHanded,
                       AnimationKey.ArmOneHanded,
                       AnimationKey.DisarmOneHanded,
                       AnimationKey.ArmTwoHanded,
                       AnimationKey.DisarmTwoHanded,
                       AnimationKey.ArmShield,
                       AnimationKey.DisarmShield,
                       AnimationKey.AttackUnarmed,
                       AnimationKey.AttackOneHandedSlash,
                       AnimationKey.AttackOneHandedStrike,
                       AnimationKey.AttackTwoHandedSlash,
                       AnimationKey.AttackTwoHandedStrike,
                       AnimationKey.BlockUnarmed,
                       AnimationKey.BlockUnarmedHit,
                       AnimationKey.BlockOneHandedWeapon,
                       AnimationKey.BlockOneHandedWeaponHit,
                       AnimationKey.BlockOneHandedShield,
                       AnimationKey.BlockOneHandedShieldHit,
                       AnimationKey.BlockTwoHandedWeapon,
                       AnimationKey.BlockTwoHandedWeaponHit);
        }

        /// <summary>
        /// Attempts to add the given keys to the animation map with the default value.
        /// </summary>
        /// <param name="keys">The keys.</param>
        public void TryAddKeys(params AnimationKey[] keys)
        {
            foreach (AnimationKey key in keys)
            {
                TryAddKey(key);
            }
        }

        /// <summary>
        /// Attempts to add the given key to the map with the given value.
        /// </summary>
        /// <param name="key">The key to add to the map.</param>
        /// <param name="clip">The clip.</param>
        public void TryAddKey(AnimationKey key, AnimationClip clip = null)
        {
            // Existing keys are never overwritten, even when they hold a placeholder or null.
            if (!AnimationClips.ContainsKey(key))
            {
                // A null clip falls back to the T-pose, so new entries are never null when the
                // load succeeds.
                AnimationClips[key] = clip != null ? clip : GetTPose();
            }
        }
    }
}
