using UnityEngine;
using IXNOREN.Entities.State.Character;
using IXNOREN.Items;
using IXNOREN.Utils;

namespace IXNOREN.Entities
{
    /// <summary>
    /// Starts and handles the death behavior (ragdolling) of a character.
    /// </summary>
    public sealed class RagdollDeathEffect : CharacterDeathEffectBase
    {
        private CharacterRagdoll Ragdoll;
        /// <summary>
        /// The ragdoll-at-rest check only runs once more than 3 seconds have passed; if this value
        /// is below 3, it always ends the wait first.
        /// </summary>
        private float MaxRagdollWait; // after this amount of time, finish the death with no regard to ragdoll velocity

        public RagdollDeathEffect(CharacterEntity character, float maxWait)
            : base(character)
        {
            MaxRagdollWait = maxWait;
        }

        /// <summary>
        /// Called during construction.
        /// </summary>
        /// <returns>True if setup is valid, false otherwise.</returns>
        public override bool Setup()
        {
            Ragdoll = Character.gameObject.GetComponentInChildren<CharacterRagdoll>();

            // Condition to test if we have a Character Ragdoll setup on the death gameObject
            return Ragdoll != null;
        }

        public override void Start()
        {
            base.Start();

            Ragdoll.EnableRagdollComponents();
        }

        public override void Revert()
        {
            base.Revert();

            Ragdoll.DisableRagdollComponents();
        }

        /// <summary>
        /// Example: with a max wait of 10, the effect is done by 10 s, or earlier once the root is
        /// at rest after 3 s.
        /// </summary>
        public override void Update()
        {
            // Wait until ragdoll has fully initialized, and so we can see the root moving
            float currTime = Time.time;
            float elapsed = (currTime - StartTime);
            if (elapsed > MaxRagdollWait)
            {
                IsDone = true;
                return;
            }

            // The first 3 s are skipped so the ragdoll has time to start moving before rest counts
            // as done.
            if (elapsed > 3f)
            {
                IsDone = !Ragdoll.IsMoving;
            }
        }
    }
}
