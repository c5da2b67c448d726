// Stand-in for UnityEngine's Color (skeleton: its owner fills in the members the game calls).
namespace UnityEngine
{
    public struct Color
    {
    }
}
