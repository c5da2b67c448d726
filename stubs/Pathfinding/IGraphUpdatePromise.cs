// Stand-in for the A* Pathfinding Project's IGraphUpdatePromise: work a graph prepared (a scan or an
// update) that is applied when the pathfinder is ready.
namespace Pathfinding
{
    /// <summary>
    /// Pending graph work; Apply carries it out.
    /// </summary>
    public interface IGraphUpdatePromise
    {
        void Apply(IGraphUpdateContext context);
    }
}
