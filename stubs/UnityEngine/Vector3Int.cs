// Stand-in for UnityEngine's Vector3Int: a 3D vector of ints (the game's scripts call none of its members yet).
namespace UnityEngine
{
    /// <summary>
    /// Three int components.
    /// </summary>
    public struct Vector3Int
    {
        public int x;
        public int y;
        public int z;

        public Vector3Int(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public override string ToString() => "(" + x + ", " + y + ", " + z + ")";
    }
}
