// Stand-in for Animancer's AnimancerLayer: a layer of states with a weight and an AvatarMask. Nothing is
// animated and no time passes, so a fade reaches its target weight at once.
using System.Collections.Generic;
using UnityEngine;

namespace Animancer
{
    /// <summary>
    /// Keeps the states played on it, its weight and its mask.
    /// </summary>
    public sealed class AnimancerLayer
    {
        private readonly List<AnimancerState> States = new List<AnimancerState>();

        private float Weight;

        private AvatarMask Mask;

        public void SetMask(AvatarMask mask)
        {
            Mask = mask;
        }

        /// <summary>
        /// Plays state on this layer and stops the others on it (the fade over fadeDuration ends at
        /// once). A layer at weight 0 is brought to weight 1. Returns state.
        /// </summary>
        public AnimancerState Play(AnimancerState state, float fadeDuration)
        {
            if (!States.Contains(state))
            {
                States.Add(state);
            }

            foreach (var other in States)
            {
                if (other != state)
                {
                    other.Stop();
                }
            }

            if (Weight == 0f)
            {
                Weight = 1f;
            }

            state.Play();
            return state;
        }

        /// <summary>
        /// Stops every state on this layer.
        /// </summary>
        public void Stop()
        {
            foreach (var state in States)
            {
                state.Stop();
            }
        }

        /// <summary>
        /// Fades the layer's weight to targetWeight; with no time passing it is there at once.
        /// </summary>
        public void StartFade(float targetWeight, float fadeDuration)
        {
            Weight = targetWeight;
        }

        /// <summary>
        /// The sum of the weights of the states on this layer.
        /// </summary>
        public float GetTotalWeight()
        {
            var total = 0f;
            foreach (var state in States)
            {
                total += state.Weight;
            }
            return total;
        }
    }
}
