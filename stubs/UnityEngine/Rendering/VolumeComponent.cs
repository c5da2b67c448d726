// Stand-in for UnityEngine.Rendering's VolumeComponent: the base of a set of volume parameters (a post-process
// effect's settings); renders nothing.
using UnityEngine;

namespace UnityEngine.Rendering
{
    public class VolumeComponent : ScriptableObject
    {
    }
}
