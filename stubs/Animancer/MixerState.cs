// Stand-in for Animancer's MixerState<TParameter>: a state blending child clips by a parameter compared
// with each child's threshold. No blending is done: it keeps the parameter, and it lasts the average of
// its children's lengths (one second with no child).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Animancer
{
    /// <summary>
    /// The current parameter of a mixer whose children nothing blends.
    /// </summary>
    public abstract class MixerState<TParameter> : AnimancerState
    {
        private readonly List<ClipState> Children = new List<ClipState>();

        public TParameter Parameter { get; set; }

        internal override float Length => Children.Count > 0 ? Children.Average(child => child.Length) : 1f;

        /// <summary>
        /// Adds a child state for clip at threshold and returns it.
        /// </summary>
        public ClipState Add(AnimationClip clip, TParameter threshold)
        {
            var child = new ClipState(clip);
            Children.Add(child);
            return child;
        }
    }
}
