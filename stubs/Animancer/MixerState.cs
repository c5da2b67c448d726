// Stand-in for Animancer's MixerState<TParameter>: a state blending child clips by a parameter compared
// with each child's threshold. No blending is done: it keeps the children and the parameter.
using System.Collections.Generic;
using UnityEngine;

namespace Animancer
{
    /// <summary>
    /// Child clips with their thresholds, and the current parameter.
    /// </summary>
    public abstract class MixerState<TParameter> : AnimancerState
    {
        private readonly List<(ClipState State, TParameter Threshold)> Children = new List<(ClipState, TParameter)>();

        public TParameter Parameter { get; set; }

        /// <summary>
        /// Adds a child state for clip at threshold and returns it.
        /// </summary>
        public ClipState Add(AnimationClip clip, TParameter threshold)
        {
            var state = new ClipState(clip);
            Children.Add((state, threshold));
            return state;
        }
    }
}
