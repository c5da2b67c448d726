// Stand-in for the A* Pathfinding Project's NNConstraint: which nodes a nearest-node query may return.
namespace Pathfinding
{
    /// <summary>
    /// Query constraints; here only the graphs it may search.
    /// </summary>
    public class NNConstraint
    {
        public GraphMask graphMask = GraphMask.everything;
    }
}
