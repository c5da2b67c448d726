// Stand-in for UnityEngine's AnimationClip: an asset named clip with its length in seconds (which the
// content gives); holds no curves, and nothing plays it.
namespace UnityEngine
{
    /// <summary>
    /// A clip's length; Animancer's stand-in advances a state playing it by that length.
    /// </summary>
    public class AnimationClip : Object
    {
        /// <summary>The length in seconds.</summary>
        public float length { get; private set; }
    }
}
