// Stand-in for Animancer's ClipState: a state that plays one AnimationClip for the clip's length; a clip
// without data (none, or a length of 0) lasts one second.
using UnityEngine;

namespace Animancer
{
    /// <summary>
    /// A state for one clip; only the clip's length is used.
    /// </summary>
    public class ClipState : AnimancerState
    {
        private readonly float ClipLength;

        public ClipState(AnimationClip clip)
        {
            ClipLength = clip != null && clip.length > 0f ? clip.length : 1f;
        }

        internal override float Length => ClipLength;
    }
}
