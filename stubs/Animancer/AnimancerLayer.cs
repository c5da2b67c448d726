// Stand-in for Animancer's AnimancerLayer: a layer of states. Nothing is animated, so a layer's mask
// and fades change nothing here; its playing states' time advances (Advance, from AnimancerComponent).
using System.Collections.Generic;
using UnityEngine;

namespace Animancer
{
    /// <summary>
    /// Keeps the states played on it.
    /// </summary>
    public sealed class AnimancerLayer
    {
        private readonly List<AnimancerState> States = new List<AnimancerState>();

        /// <summary>
        /// Would limit the layer to the mask's bones; nothing is animated here.
        /// </summary>
        public void SetMask(AvatarMask mask)
        {
        }

        /// <summary>
        /// Plays state on this layer (moving it from the layer it was on) and stops the others on it
        /// (the fade over fadeDuration ends at once). Returns state.
        /// </summary>
        public AnimancerState Play(AnimancerState state, float fadeDuration)
        {
            if (state.Layer != this)
            {
                state.Layer?.States.Remove(state);
                state.Layer = this;
                States.Add(state);
            }

            foreach (var other in States)
            {
                if (other != state)
                {
                    other.Stop();
                }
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
        /// Would fade the layer's own weight to targetWeight; the states' weights stay as they are.
        /// </summary>
        public void StartFade(float targetWeight, float fadeDuration)
        {
        }

        /// <summary>
        /// Moves the playing states on by deltaTime seconds.
        /// </summary>
        internal void Advance(float deltaTime)
        {
            foreach (var state in States)
            {
                state.Advance(deltaTime);
            }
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
