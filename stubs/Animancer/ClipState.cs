// Stand-in for Animancer's ClipState: a state that plays one AnimationClip.
using UnityEngine;

namespace Animancer
{
    /// <summary>
    /// A state for one clip.
    /// </summary>
    public class ClipState : AnimancerState
    {
        public AnimationClip Clip { get; }

        public ClipState(AnimationClip clip)
        {
            Clip = clip;
        }
    }
}
