// Stand-in for the A* Pathfinding Project's IWorkItemContext: handed to a work item while it runs.
namespace Pathfinding
{
    /// <summary>
    /// The context of a running work item.
    /// </summary>
    public interface IWorkItemContext : IGraphUpdateContext
    {
    }
}
