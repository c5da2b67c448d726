// Stand-in for UnityEngine's AudioClip: a name and a length; holds no samples.
namespace UnityEngine
{
    /// <summary>
    /// No clip is loaded or made here, so its length is 0.
    /// </summary>
    public sealed class AudioClip : Object
    {
        private AudioClip()
        {
        }

        /// <summary>The length in seconds.</summary>
        public float length { get; }
    }
}
