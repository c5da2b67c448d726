// Stand-in for UnityEngine's Mesh (skeleton: its owner fills in the members the game calls).
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        public Bounds bounds { get; set; }
    }
}
