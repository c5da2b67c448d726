/*
 * A tracked animation over a linear mixer whose single blend parameter can be pushed in on each
 * update.
 */
using Animancer;
using System;
using UnityEngine;

namespace IXNOREN.Animation
{
    public class Tracked1DMixedAnimation : TrackedAnimation
    {
        private LinearMixerState MixState;

        public Tracked1DMixedAnimation(LinearMixerState state, Action<TrackedAnimation> timeCallback, Action<TrackedAnimation> weightCallback) : base(state, timeCallback, weightCallback)
        {
            MixState = state;
        }

        public void OnUpdate(float value)
        {
            // Parameter values are dropped while the mixer is not playing, so it keeps its last
            // value.
            if (!MixState.IsPlaying)
            {
                return;
            }
            MixState.Parameter = value;
        }
    }
}
