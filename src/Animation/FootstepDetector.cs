/*
 * Detects footsteps by tracking each foot bone's height relative to the character's root
 * transform. The constructor records a baseline height per foot, so the pose at construction time
 * defines ground level. Each OnUpdate call measures the heights again and marks a foot raised once
 * it climbs more than the threshold above its baseline. When a raised foot drops back below the
 * threshold, it raises a footstep event. Reset clears every raised flag, so no pending step fires.
 */
using UnityEngine;
using IXNOREN.Utils;
using NotNull = JetBrains.Annotations.NotNullAttribute;

namespace IXNOREN.Animation
{
    public sealed class FootstepDetector
    {
        private CharacterAnimator CharacterAnimator { get; }

        private Transform[] FootBones;
        private float[] InitialFootOffsets; // Original positions
        private float[] CurrentFootOffsets; // Current frame positions
        private bool[] IsFootRaised; // Current state of each foot

        private const float FootstepThreshold = 0.05f;

        public FootstepDetector(CharacterAnimator animator)
        {
            CharacterAnimator = animator;
            FootBones = CharacterAnimator.GetFootBones().ToArray();
            InitialFootOffsets = new float[FootBones.Length];
            CurrentFootOffsets = new float[FootBones.Length];
            IsFootRaised = new bool[FootBones.Length];
            SetFootOffsets(InitialFootOffsets);
        }

        public void Reset()
        {
            CollectionUtils.Fill(ref IsFootRaised, false);
        }

        public void OnUpdate()
        {
            SetFootOffsets(CurrentFootOffsets);

            // Check foot position changes
            for (int i = 0; i < FootBones.Length; i++)
            {
                float offset = CurrentFootOffsets[i] - InitialFootOffsets[i];

                if (!IsFootRaised[i])
                {
                    // Example: a baseline of 0.10 and a current height of 0.17 give an offset of
                    // 0.07, which is above 0.05, so the foot counts as raised. It lands once the
                    // offset falls under 0.05.
                    IsFootRaised[i] = offset > FootstepThreshold;
                }
                else
                {
                    if (offset < FootstepThreshold)
                    {
                        IsFootRaised[i] = false;
                        AnimationEvents.TriggerFootstepEvent(CharacterAnimator.EntityGuid,
                                                             FootBones[i].transform.position);
                    }
                }
            }
        }

        private void SetFootOffsets(float[] offsets)
        {
            for (int i = 0; i < FootBones.Length; i++)
            {
                // Subtracting the root's height means that moving the whole character up or down
                // leaves the offsets unchanged.
                offsets[i] = FootBones[i].transform.position.y - CharacterAnimator.transform.position.y;
            }
        }
    }
}
