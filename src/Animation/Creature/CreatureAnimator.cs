using System.Collections.Generic;
using UnityEngine;

namespace IXNOREN.Animation.Creature
{
    /// <summary>
    /// Animator for creatures whose hand and foot bones are set by hand, not taken from rig keys.
    /// </summary>
    public class CreatureAnimator : CharacterAnimator
    {
        /// <summary>
        /// A list of bones that are used by this creature that correspond to handheld items.
        /// </summary>
        public List<Transform> HandBones = new List<Transform>();

        /// <summary>
        /// A list of bones that are used by this creature that correspond to foot grounding.
        /// </summary>
        public List<Transform> FootBones = new List<Transform>();

        public override List<Transform> GetHandBones()
        {
            // Copies, so callers cannot change the serialized lists.
            return new List<Transform>(HandBones);
        }

        public override List<Transform> GetFootBones()
        {
            return new List<Transform>(FootBones);
        }
    }
}
