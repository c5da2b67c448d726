// Stand-in for UnityEngine's AudioClip: a name and a length in seconds (which the content gives); holds
// no samples.
namespace UnityEngine
{
    /// <summary>
    /// No clip is made here: the content loader creates one and sets its length.
    /// </summary>
    public sealed class AudioClip : Object
    {
        private AudioClip()
        {
        }

        /// <summary>The length in seconds.</summary>
        public float length { get; private set; }
    }
}
