// Stand-in for UnityEngine's Transform (skeleton: its owner fills in the members the game calls).
namespace UnityEngine
{
    public class Transform : Component
    {
    }
}
