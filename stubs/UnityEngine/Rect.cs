// Stand-in for UnityEngine's Rect (skeleton: its owner fills in the members the game calls).
namespace UnityEngine
{
    public struct Rect
    {
    }
}
