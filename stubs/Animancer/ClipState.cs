// Stand-in for Animancer's ClipState: a state that plays one AnimationClip.
using UnityEngine;

namespace Animancer
{
    /// <summary>
    /// A state for one clip; nothing plays the clip here.
    /// </summary>
    public class ClipState : AnimancerState
    {
        public ClipState(AnimationClip clip)
        {
        }
    }
}
