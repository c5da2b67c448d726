// Stand-in for UnityEngine's AudioClip: a name and a length; holds no samples.
namespace UnityEngine
{
    /// <summary>
    /// Made by Create from a sample count and frequency, which give its length; one made otherwise is of length 0.
    /// </summary>
    public sealed class AudioClip : Object
    {
        private AudioClip()
        {
        }

        /// <summary>The length in seconds.</summary>
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
        }
    }
}
