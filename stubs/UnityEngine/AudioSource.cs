// Stand-in for UnityEngine's AudioSource: keeps its clip and settings, and whether it is playing, paused or
// stopped. Plays nothing: a source that is not looping stops playing once its clip's length has passed (in
// unscaled time, as sound is not slowed by the time scale).
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        private bool Playing;
        private bool Paused;
        private float StartedAt;
        private float ElapsedWhenPaused;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }

        /// <summary>0 for a sound heard the same everywhere (2D), 1 for one placed in the world (3D).</summary>
        public float spatialBlend { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;

        /// <summary>True from Play until Stop or Pause, or until the clip has played through when not looping.</summary>
        public bool isPlaying => Playing && !Paused && clip != null && (loop || Time.unscaledTime - StartedAt < clip.length);

        /// <summary>Starts the clip from its beginning; with no clip nothing starts.</summary>
        public void Play()
        {
            Playing = clip != null;
            Paused = false;
            StartedAt = Time.unscaledTime;
        }

        public void Pause()
        {
            if (Playing && !Paused)
            {
                Paused = true;
                ElapsedWhenPaused = Time.unscaledTime - StartedAt;
            }
        }

        public void UnPause()
        {
            if (Paused)
            {
                Paused = false;
                StartedAt = Time.unscaledTime - ElapsedWhenPaused;
            }
        }

        public void Stop()
        {
            Playing = false;
            Paused = false;
        }
    }
}
