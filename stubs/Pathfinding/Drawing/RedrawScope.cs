// Stand-in for RedrawScope of the A* Pathfinding Project's built-in copy of ALINE: a scope whose drawings
// are kept until it is redrawn.
namespace Pathfinding.Drawing
{
    /// <summary>
    /// A redraw scope.
    /// </summary>
    public struct RedrawScope
    {
    }
}
