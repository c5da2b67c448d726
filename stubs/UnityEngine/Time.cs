// Stand-in for UnityEngine's Time: the clock the frame loop (EngineLoop) advances. Each frame lasts
// EngineLoop.FrameTime seconds, so every value is deterministic; realtimeSinceStartup and
// unscaledTime follow the same clock (time is not scaled here). Inside FixedUpdate, time and
// deltaTime give the fixed step's values, as in Unity.
namespace UnityEngine
{
    /// <summary>
    /// Time information of the frame loop.
    /// </summary>
    public static class Time
    {
        internal const float DefaultFixedDeltaTime = 0.02f;

        internal static double TimeExact;
        internal static double FixedTimeExact;
        internal static bool InFixedStep;
        private static float DeltaTime;
        private static float FixedDeltaTime = DefaultFixedDeltaTime;

        /// <summary>
        /// Seconds since the start at the beginning of this frame; in FixedUpdate, the fixed step's time.
        /// </summary>
        public static float time => (float)(InFixedStep ? FixedTimeExact : TimeExact);

        /// <summary>
        /// Seconds of the current frame; in FixedUpdate, fixedDeltaTime.
        /// </summary>
        public static float deltaTime => InFixedStep ? FixedDeltaTime : DeltaTime;

        public static float unscaledTime => (float)TimeExact;

        public static float fixedDeltaTime
        {
            get => FixedDeltaTime;
            set => FixedDeltaTime = value > 0f ? value : FixedDeltaTime;
        }

        public static int frameCount { get; private set; }

        public static float realtimeSinceStartup => (float)TimeExact;

        /// <summary>
        /// Starts a frame lasting frameTime seconds.
        /// </summary>
        internal static void BeginFrame(float frameTime)
        {
            frameCount++;
            DeltaTime = frameTime;
            TimeExact += frameTime;
        }

        internal static void Reset()
        {
            TimeExact = 0d;
            FixedTimeExact = 0d;
            InFixedStep = false;
            DeltaTime = 0f;
            FixedDeltaTime = DefaultFixedDeltaTime;
            frameCount = 0;
        }
    }
}
