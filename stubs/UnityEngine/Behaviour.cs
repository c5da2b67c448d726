// Stand-in for UnityEngine's Behaviour (skeleton: its owner fills in the members the game calls).
namespace UnityEngine
{
    public class Behaviour : Component
    {
    }
}
