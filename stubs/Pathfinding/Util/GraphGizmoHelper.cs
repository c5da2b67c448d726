// Stand-in for the A* Pathfinding Project's GraphGizmoHelper: hands a graph the command builder its gizmos
// are drawn with. Draws nothing.
using System;
using Pathfinding.Drawing;

namespace Pathfinding.Util
{
    /// <summary>
    /// A gizmo drawing session; dispose it when done.
    /// </summary>
    public class GraphGizmoHelper : IDisposable
    {
        /// <summary>
        /// The builder the graph draws with.
        /// </summary>
        public CommandBuilder builder { get; private set; }

        public static GraphGizmoHelper GetGizmoHelper(DrawingData gizmos, AstarPath active, DrawingData.Hasher hasher, RedrawScope redrawScope)
        {
            return new GraphGizmoHelper { builder = new CommandBuilder() };
        }

        public void Dispose()
        {
        }
    }
}
