// Stand-in for the A* Pathfinding Project's GraphMask: a bitmask of graphs a query may use.
namespace Pathfinding
{
    /// <summary>
    /// One bit per graph index.
    /// </summary>
    public readonly struct GraphMask
    {
        public readonly uint value;

        public GraphMask(uint value)
        {
            this.value = value;
        }

        /// <summary>
        /// Every graph.
        /// </summary>
        public static GraphMask everything => new GraphMask(uint.MaxValue);
    }
}
