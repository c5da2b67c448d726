// Stand-in for the A* Pathfinding Project's Path: a path request and, once done, its outcome and points.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    /// <summary>
    /// The base of path requests.
    /// </summary>
    public abstract class Path
    {
        /// <summary>
        /// Constrains the nodes the search may use.
        /// </summary>
        public NNConstraint nnConstraint = new NNConstraint();

        /// <summary>
        /// The points of the path, in world space, once it is done.
        /// </summary>
        public List<Vector3> vectorPath;

        /// <summary>
        /// Called when the path is done.
        /// </summary>
        public OnPathDelegate callback;

        public PathCompleteState CompleteState { get; internal set; }

        /// <summary>
        /// Searches graphs and sets CompleteState and vectorPath.
        /// </summary>
        internal abstract void Search(NavGraph[] graphs);

        /// <summary>
        /// The length of vectorPath in world units; positive infinity when there is no vectorPath.
        /// </summary>
        public float GetTotalLength()
        {
            if (vectorPath == null)
            {
                return float.PositiveInfinity;
            }

            var length = 0f;
            for (var i = 0; i < vectorPath.Count - 1; i++)
            {
                length += Vector3.Distance(vectorPath[i], vectorPath[i + 1]);
            }
            return length;
        }
    }
}
