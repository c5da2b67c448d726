// Stand-in for the A* Pathfinding Project's PointNode: a graph node with an explicit array of connections.
using System.Collections.Generic;

namespace Pathfinding
{
    /// <summary>
    /// A node whose connections are listed in connections.
    /// </summary>
    public class PointNode : GraphNode
    {
        public Connection[] connections;

        public PointNode(AstarPath astar) : base(astar)
        {
        }

        /// <summary>
        /// Removes all connections of this node; with alsoReverse, the other nodes' connections back to
        /// this one go as well.
        /// </summary>
        public void ClearConnections(bool alsoReverse)
        {
            if (alsoReverse && connections != null)
            {
                foreach (var connection in connections)
                {
                    if (connection.node is PointNode other)
                    {
                        other.RemoveConnectionsTo(this);
                    }
                }
            }

            connections = null;
        }

        private void RemoveConnectionsTo(GraphNode node)
        {
            if (connections == null)
            {
                return;
            }

            var kept = new List<Connection>(connections.Length);
            foreach (var connection in connections)
            {
                if (connection.node != node)
                {
                    kept.Add(connection);
                }
            }
            connections = kept.ToArray();
        }
    }
}
