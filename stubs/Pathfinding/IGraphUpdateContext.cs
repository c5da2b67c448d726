// Stand-in for the A* Pathfinding Project's IGraphUpdateContext: handed to a graph update while it is
// applied.
namespace Pathfinding
{
    /// <summary>
    /// The context of an applied graph update.
    /// </summary>
    public interface IGraphUpdateContext
    {
    }
}
