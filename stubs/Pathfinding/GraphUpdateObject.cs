// Stand-in for the A* Pathfinding Project's GraphUpdateObject: a request to update the graphs within
// bounds.
using UnityEngine;

namespace Pathfinding
{
    /// <summary>
    /// The area a graph update covers.
    /// </summary>
    public class GraphUpdateObject
    {
        public Bounds bounds;

        public GraphUpdateObject()
        {
        }

        public GraphUpdateObject(Bounds b)
        {
            bounds = b;
        }
    }
}
