// Stand-in for UnityEngine's Vector2Int: a 2D vector of ints (the game's scripts call none of its members yet).
namespace UnityEngine
{
    /// <summary>
    /// Two int components.
    /// </summary>
    public struct Vector2Int
    {
        public int x;
        public int y;

        public Vector2Int(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public override string ToString() => "(" + x + ", " + y + ")";
    }
}
