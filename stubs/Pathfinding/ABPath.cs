// Stand-in for the A* Pathfinding Project's ABPath: a path from a start point to an end point. Searched
// with A* over the graphs' PointNodes: from the walkable node nearest the start to the one nearest the
// end (each graph's GetNearest, within 100 world units, AstarPath's default), along outgoing connections
// to walkable nodes, at the connections' costs, with the straight distance as heuristic. vectorPath is
// the positions of the nodes it passes through (Complete; with no Seeker, no modifier moves its ends
// to the start and end points), or empty when there is no way (Error).
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    /// <summary>
    /// A path between two points.
    /// </summary>
    public class ABPath : Path
    {
        private const float MaxNearestNodeDistanceSqr = 100f * 100f;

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

        internal override void Search(NavGraph[] graphs)
        {
            var start = GetNearest(graphs, startPoint);
            var end = GetNearest(graphs, endPoint);
            var nodes = start != null && end != null ? FindNodes(start, end) : null;

            vectorPath = new List<Vector3>();
            if (nodes == null)
            {
                CompleteState = PathCompleteState.Error;
                return;
            }

            foreach (var node in nodes)
            {
                vectorPath.Add((Vector3)node.position);
            }
            CompleteState = PathCompleteState.Complete;
        }

        /// <summary>
        /// The walkable node nearest point among the graphs nnConstraint allows, or null.
        /// </summary>
        private GraphNode GetNearest(NavGraph[] graphs, Vector3 point)
        {
            GraphNode nearestNode = null;
            var nearestDistanceSqr = float.PositiveInfinity;
            for (var i = 0; i < graphs.Length; i++)
            {
                if (graphs[i] == null || (nnConstraint.graphMask.value & (1u << i)) == 0)
                {
                    continue;
                }

                var nearest = graphs[i].GetNearest(point, nnConstraint, MaxNearestNodeDistanceSqr);
                if (nearest.node != null && nearest.node.Walkable && nearest.distanceCostSqr < nearestDistanceSqr)
                {
                    nearestNode = nearest.node;
                    nearestDistanceSqr = nearest.distanceCostSqr;
                }
            }
            return nearestNode;
        }

        /// <summary>
        /// The cheapest chain of nodes from start to end, both included; null when end can't be reached.
        /// </summary>
        private static List<GraphNode> FindNodes(GraphNode start, GraphNode end)
        {
            var costs = new Dictionary<GraphNode, double> { [start] = 0d };
            var previous = new Dictionary<GraphNode, GraphNode>();
            var closed = new HashSet<GraphNode>();
            var open = new PriorityQueue<GraphNode, double>();
            open.Enqueue(start, (end.position - start.position).magnitude);

            while (open.TryDequeue(out var node, out _))
            {
                if (node == end)
                {
                    var nodes = new List<GraphNode> { end };
                    while (previous.TryGetValue(nodes[^1], out var before))
                    {
                        nodes.Add(before);
                    }
                    nodes.Reverse();
                    return nodes;
                }

                if (!closed.Add(node) || node is not PointNode point || point.connections == null)
                {
                    continue;
                }

                foreach (var connection in point.connections)
                {
                    var next = connection.node;
                    if (next == null || !connection.isOutgoing || !next.Walkable || closed.Contains(next))
                    {
                        continue;
                    }

                    var cost = costs[node] + connection.cost;
                    if (costs.TryGetValue(next, out var known) && known <= cost)
                    {
                        continue;
                    }

                    costs[next] = cost;
                    previous[next] = node;
                    open.Enqueue(next, cost + (end.position - next.position).magnitude);
                }
            }
            return null;
        }
    }
}
