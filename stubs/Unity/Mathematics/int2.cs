// Stand-in for Unity.Mathematics' int2: two int components.
namespace Unity.Mathematics
{
    /// <summary>
    /// A two-component int vector.
    /// </summary>
    public struct int2
    {
        public int x;
        public int y;

        public int2(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }
}
