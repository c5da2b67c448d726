// Stand-in for Animancer's AnimancerState: one playable animation with its playing flag, weight and
// normalized time. While it plays, its AnimancerComponent advances its time each frame by the frame
// time; NormalizedTime is that time over its Length and, as in Animancer, keeps growing past 1, looping
// or not. Stop rewinds it.
namespace Animancer
{
    /// <summary>
    /// The base of the states a layer plays.
    /// </summary>
    public abstract class AnimancerState
    {
        public bool IsPlaying { get; set; }

        public float Weight { get; set; }

        /// <summary>
        /// The seconds played since it last started from the beginning.
        /// </summary>
        private double Elapsed;

        /// <summary>
        /// The time as a portion of Length: 1 at the end of the first play-through.
        /// </summary>
        public float NormalizedTime => (float)(Elapsed / Length);

        /// <summary>
        /// The layer it was last played on: a state belongs to one layer at a time.
        /// </summary>
        internal AnimancerLayer Layer { get; set; }

        /// <summary>
        /// The seconds one play-through lasts (more than 0).
        /// </summary>
        internal abstract float Length { get; }

        /// <summary>
        /// Starts playing at full weight, from the time it has.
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
            Elapsed = 0d;
        }

        /// <summary>
        /// Moves a playing state on by deltaTime seconds.
        /// </summary>
        internal void Advance(float deltaTime)
        {
            if (IsPlaying)
            {
                Elapsed += deltaTime;
            }
        }
    }
}
