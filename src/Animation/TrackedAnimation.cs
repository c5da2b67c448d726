/*
 * Wraps an Animancer state with a new Guid, the Time.time at which it was created, and two
 * callbacks named for finishing its time and for reaching zero weight.
 */
using Animancer;
using System;
using UnityEngine;

namespace IXNOREN.Animation
{
    public class TrackedAnimation
    {
        public Guid Guid { get; }
        public AnimancerState State { get; }
        public float StartTime { get; }
        public Action<TrackedAnimation> TimeFinishedCallback { get; }
        public Action<TrackedAnimation> ZeroWeightCallback { get; }
        public bool CanZeroWeightCallbackBeInvoked { get; set; }
        public bool IsPlaying => State.IsPlaying;

        public TrackedAnimation(AnimancerState state, Action<TrackedAnimation> timeCallback, Action<TrackedAnimation> weightCallback)
        {
            Guid = Guid.NewGuid();
            State = state;
            StartTime = Time.time;
            TimeFinishedCallback = timeCallback;
            ZeroWeightCallback = weightCallback;
            // The zero-weight callback starts out allowed; the settable flag lets callers suppress
            // it later.
            CanZeroWeightCallbackBeInvoked = true;
        }
    }
}
