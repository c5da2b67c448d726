// Stand-in for UnityEngine's Texture2D (skeleton: its owner fills in the members the game calls).
namespace UnityEngine
{
    public class Texture2D : Texture
    {
    }
}
