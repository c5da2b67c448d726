// Stand-in for CommandBuilder of the A* Pathfinding Project's built-in copy of ALINE: queues drawing
// commands. Draws nothing.
using UnityEngine;

namespace Pathfinding.Drawing
{
    /// <summary>
    /// Drawing commands; each one is accepted and nothing is drawn.
    /// </summary>
    public struct CommandBuilder
    {
        public void Line(Vector3 a, Vector3 b, Color color)
        {
        }

        public void WireBox(Vector3 center, Vector3 size, Color color)
        {
        }

        public void WireBox(Bounds bounds, Color color)
        {
        }
    }
}
