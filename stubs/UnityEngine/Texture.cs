// Stand-in for UnityEngine's Texture (skeleton: its owner fills in the members the game calls).
namespace UnityEngine
{
    public class Texture : Object
    {
    }
}
