// Stand-in for UnityEngine's CharacterJoint: a ragdoll Joint; simulates nothing.
namespace UnityEngine
{
    public class CharacterJoint : Joint
    {
    }
}
