// Stand-in for the drawing data of the A* Pathfinding Project's built-in copy of ALINE: where gizmo
// commands are collected. Collects nothing here.
namespace Pathfinding.Drawing
{
    /// <summary>
    /// The gizmo store handed to a graph's OnDrawGizmos.
    /// </summary>
    public class DrawingData
    {
        /// <summary>
        /// A hash of what was drawn, to redraw only on change.
        /// </summary>
        public struct Hasher
        {
        }
    }
}
