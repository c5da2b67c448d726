// Stand-in for the A* Pathfinding Project's ABPath: a path from a start point to an end point.
using UnityEngine;

namespace Pathfinding
{
    /// <summary>
    /// A path between two points.
    /// </summary>
    public class ABPath : Path
    {
        public Vector3 startPoint;
        public Vector3 endPoint;

        /// <summary>
        /// A path request from start to end that calls callback when done.
        /// </summary>
        public static ABPath Construct(Vector3 start, Vector3 end, OnPathDelegate callback = null)
        {
            return new ABPath
            {
                startPoint = start,
                endPoint = end,
                callback = callback
            };
        }
    }
}
