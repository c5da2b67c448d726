// Stand-in for Animancer's MixerState<TParameter>: a state blending child clips by a parameter compared
// with each child's threshold. No blending is done: it keeps the parameter.
using UnityEngine;

namespace Animancer
{
    /// <summary>
    /// The current parameter of a mixer whose children nothing blends.
    /// </summary>
    public abstract class MixerState<TParameter> : AnimancerState
    {
        public TParameter Parameter { get; set; }

        /// <summary>
        /// Adds a child state for clip at threshold and returns it.
        /// </summary>
        public ClipState Add(AnimationClip clip, TParameter threshold)
        {
            return new ClipState(clip);
        }
    }
}
