// Stand-in for the A* Pathfinding Project's GraphUpdateThreading: on which thread a graph update runs.
namespace Pathfinding
{
    /// <summary>
    /// Threading of a graph update (only the value the game uses).
    /// </summary>
    public enum GraphUpdateThreading
    {
        UnityThread = 0
    }
}
