/*
 * A tracked animation over a directional mixer whose two-dimensional blend parameter can be pushed
 * in on each update.
 */
using Animancer;
using System;
using UnityEngine;

namespace IXNOREN.Animation
{
    public class Tracked2DMixedAnimation : TrackedAnimation
    {
        private DirectionalMixerState MixState;

        public Tracked2DMixedAnimation(DirectionalMixerState state, Action<TrackedAnimation> timeCallback, Action<TrackedAnimation> weightCallback) : base(state, timeCallback, weightCallback)
        {
            MixState = state;
        }

        public void OnUpdate(Vector2 value)
        {
            // Updates are ignored unless the mixer is playing, so a stopped mixer keeps its last
            // parameter.
            if (!MixState.IsPlaying)
            {
                return;
            }
            MixState.Parameter = value;
        }
    }
}
