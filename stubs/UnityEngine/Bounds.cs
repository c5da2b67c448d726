// Stand-in for UnityEngine's Bounds (skeleton: its owner fills in the members the game calls).
namespace UnityEngine
{
    public struct Bounds
    {
    }
}
