/*
 * Humanoid character animator that answers bone queries from named rig slots. Hand and foot bones
 * are looked up in the rig by key and returned in a new list on each call, left side first, then
 * right. A private helper reserves the standard humanoid slots in the rig through TryAdd with
 * default values.
 */
using System.Collections.Generic;
using IXNOREN.Entities;
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.Animation.Humanoid
{
    public class HumanoidAnimator : CharacterAnimator
    {
        /// <summary>
        /// Gets a list of transforms corresponding to bones used to hold handheld items.
        /// </summary>
        public override List<Transform> GetHandBones()
        {
            // A new list per call, so callers may change it freely; it holds between zero and two
            // entries depending on which hands the rig provides.
            List<Transform> handTransforms = new List<Transform>();

            Transform leftHand = GetRigPart(RigKey.HandLeft);
            // 'is null' is a plain reference check that skips Unity's overloaded equality, so only
            // a reference that really is null is left out, while a destroyed Transform would still
            // be added.
            if (!(leftHand is null))
            {
                handTransforms.Add(leftHand);
            }
            Transform rightHand = GetRigPart(RigKey.HandRight);
            if (!(rightHand is null))
            {
                handTransforms.Add(rightHand);
            }

            return handTransforms;
        }

        /// <summary>
        /// Gets a list of transforms corresponding to bones used for grounding.
        /// </summary>
        public override List<Transform> GetFootBones()
        {
            List<Transform> footTransforms = new List<Transform>();

            Transform leftFoot = GetRigPart(RigKey.FootLeft);
            if (!(leftFoot is null))
            {
                // leftFoot.transform is the same Transform, so both feet end up added the same
                // way.
                footTransforms.Add(leftFoot.transform);
            }
            Transform rightFoot = GetRigPart(RigKey.FootRight);
            if (!(rightFoot is null))
            {
                footTransforms.Add(rightFoot);
            }

            return footTransforms;
        }

        private void AllocateHumanoidRigEntries()
        {
            Rig.TryAdd(RigKey.Root, default);
            Rig.TryAdd(RigKey.SpineMiddle, default);
            Rig.TryAdd(RigKey.Head, default);
            Rig.TryAdd(RigKey.UpperArmRight, default);
            Rig.TryAdd(RigKey.ForearmRight, default);
            Rig.TryAdd(RigKey.HandRight, default);
            Rig.TryAdd(RigKey.UpperArmLeft, default);
            Rig.TryAdd(RigKey.ForearmLeft, default);
            Rig.TryAdd(RigKey.HandLeft, default);
            Rig.TryAdd(RigKey.Pelvis, default);
            Rig.TryAdd(RigKey.UpperLegRight, default);
            Rig.TryAdd(RigKey.LowerLegRight, default);
            Rig.TryAdd(RigKey.FootRight, default);
            Rig.TryAdd(RigKey.UpperLegLeft, default);
            Rig.TryAdd(RigKey.LowerLegLeft, default);
            Rig.TryAdd(RigKey.FootLeft, default);
        }
    }
}
