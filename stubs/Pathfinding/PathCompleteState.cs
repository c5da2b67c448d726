// Stand-in for the A* Pathfinding Project's PathCompleteState: how a path search ended.
namespace Pathfinding
{
    /// <summary>
    /// The outcome of a path.
    /// </summary>
    public enum PathCompleteState
    {
        NotCalculated = 0,
        Error = 1,
        Complete = 2,
        Partial = 3
    }
}
