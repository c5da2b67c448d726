// Stand-in for UnityEngine's Color32 (skeleton: its owner fills in the members the game calls).
namespace UnityEngine
{
    public struct Color32
    {
    }
}
