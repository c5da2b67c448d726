// Stand-in for Animancer's AnimancerState: one playable animation with its playing flag, weight and
// normalized time. Nothing advances it: it keeps the values set on it.
namespace Animancer
{
    /// <summary>
    /// The base of the states a layer plays.
    /// </summary>
    public abstract class AnimancerState
    {
        public bool IsPlaying { get; set; }

        public float Weight { get; set; }

        public float NormalizedTime { get; set; }

        /// <summary>
        /// Starts playing at full weight.
        /// </summary>
        public void Play()
        {
            IsPlaying = true;
            Weight = 1f;
        }

        /// <summary>
        /// Stops playing, drops the weight to 0 and rewinds to the start.
        /// </summary>
        public void Stop()
        {
            IsPlaying = false;
            Weight = 0f;
            NormalizedTime = 0f;
        }
    }
}
