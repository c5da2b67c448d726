// Stand-in for the A* Pathfinding Project's NNInfo: the result of a nearest-node query.
using UnityEngine;

namespace Pathfinding
{
    /// <summary>
    /// The node found (null when none), the closest point on it and the squared distance to it.
    /// </summary>
    public readonly struct NNInfo
    {
        public readonly GraphNode node;
        public readonly Vector3 position;
        public readonly float distanceCostSqr;

        public NNInfo(GraphNode node, Vector3 position, float distanceCostSqr)
        {
            this.node = node;
            this.position = position;
            this.distanceCostSqr = distanceCostSqr;
        }
    }
}
