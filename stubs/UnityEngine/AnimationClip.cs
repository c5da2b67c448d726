// Stand-in for UnityEngine's AnimationClip: an asset named clip; holds no curves, and nothing plays it.
namespace UnityEngine
{
    public class AnimationClip : Object
    {
    }
}
