// Stand-in for UnityEngine's LayerMask (skeleton: its owner fills in the members the game calls).
namespace UnityEngine
{
    public struct LayerMask
    {
    }
}
