// Stand-in for the A* Pathfinding Project's NavGraph: the base of graphs, with the members a graph
// implements (scan, node enumeration, nearest-node query, gizmos) and the AstarPath it belongs to.
using System;
using Pathfinding.Drawing;
using UnityEngine;

namespace Pathfinding
{
    /// <summary>
    /// A navigation graph. AstarPath scans it through ScanInternal and applies the promise it returns.
    /// </summary>
    public abstract class NavGraph
    {
        /// <summary>
        /// The AstarPath this graph belongs to.
        /// </summary>
        public AstarPath active;

        /// <summary>
        /// Whether the graph has been scanned; by default, whether it has any node.
        /// </summary>
        public virtual bool isScanned => CountNodes() > 0;

        /// <summary>
        /// The number of nodes, counted through GetNodes.
        /// </summary>
        public virtual int CountNodes()
        {
            var count = 0;
            GetNodes(node => count++);
            return count;
        }

        /// <summary>
        /// Calls action for every node of the graph.
        /// </summary>
        public abstract void GetNodes(Action<GraphNode> action);

        /// <summary>
        /// The nearest node to position; a graph that does not override it finds none.
        /// </summary>
        public virtual NNInfo GetNearest(Vector3 position, NNConstraint constraint, float maxDistanceSqr)
        {
            return new NNInfo();
        }

        /// <summary>
        /// Draws the graph's gizmos.
        /// </summary>
        public virtual void OnDrawGizmos(DrawingData gizmos, bool drawNodes, RedrawScope redrawScope)
        {
        }

        /// <summary>
        /// Called when the graph is removed.
        /// </summary>
        protected virtual void OnDestroy()
        {
        }

        /// <summary>
        /// Destroys the graph's nodes.
        /// </summary>
        protected abstract void DestroyAllNodes();

        /// <summary>
        /// Prepares a scan; the promise returned is applied to build the graph.
        /// </summary>
        protected abstract IGraphUpdatePromise ScanInternal(bool async);

        internal IGraphUpdatePromise StartScan()
        {
            return ScanInternal(false);
        }
    }
}
