// Stand-in for UnityEngine's Vector2 (skeleton: its owner fills in the members the game calls).
namespace UnityEngine
{
    public struct Vector2
    {
    }
}
