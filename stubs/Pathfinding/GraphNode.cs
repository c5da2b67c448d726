// Stand-in for the A* Pathfinding Project's GraphNode: the base of the nodes of a graph, with a position
// and a walkable flag.
namespace Pathfinding
{
    /// <summary>
    /// A node of a graph.
    /// </summary>
    public abstract class GraphNode
    {
        /// <summary>
        /// The node's position.
        /// </summary>
        public Int3 position;

        public bool Walkable { get; set; }

        protected GraphNode(AstarPath astar)
        {
        }
    }
}
