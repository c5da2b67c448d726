/*
 * Keeps the dynamic graph nodes of one sub-segment cell in a flat list and answers three queries
 * over it by linear scan: the nearest walkable node to a point, lookup by guid, and removal by
 * guid. Removal first clears the node's connections with the forced flag, then drops it with an
 * unordered removal, so list order is not stable after a remove.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.World.Navigation.WorldGraph
{
    public sealed class WorldGraphDynamicSegment
    {
        public List<WorldGraphNode> Nodes = new();

        /// <summary>
        /// Returns (null, float.MaxValue) when the list is null or empty, or when no node is
        /// walkable. Only a strictly smaller squared distance replaces the current best, so on a
        /// tie the earlier node in the list wins.
        /// </summary>
        public (WorldGraphNode node, float distanceSqr) GetNearestNodeTo(Vector3 position)
        {
            WorldGraphNode closestNode = null;
            var closestDistanceSqr = float.MaxValue;

            if (Nodes == null || Nodes.Count == 0)
                return (closestNode, closestDistanceSqr);

            for (var i = 0; i < Nodes.Count; i++)
            {
                if (!Nodes[i].Walkable)
                    continue;

                var distance = Nodes[i].MagnitudeSquaredTo(position);
                if (distance >= closestDistanceSqr) 
                    continue;

                closestDistanceSqr = distance;
                closestNode = Nodes[i];
            }

            return (closestNode, closestDistanceSqr);
        }

        /// <summary>
        /// Returns false, with nothing changed, when no node has this guid.
        /// </summary>
        public bool RemoveNode(Guid guid)
        {
            var index = GetNodeIndex(guid);

            if (index == -1)
                return false;

            // We need to remove connections IMMEDIATELY since the offloading code does it immediately
            // to disable and re-enable segments which won't remove connections until next evaluation
            Nodes[index].ClearConnections(true);

            // Safe to remove as we call this synchronously
            Nodes.RemoveUnorderedAt(index);
            return true;
        }

        public WorldGraphNode GetNode(Guid guid)
        {
            var index = GetNodeIndex(guid);

            if (index == -1)
                return null;

            return Nodes[index];
        }

        /// <summary>
        /// Returns the first index whose guid matches, or -1; GetNode and RemoveNode both treat -1
        /// as not found.
        /// </summary>
        private int GetNodeIndex(Guid guid)
        {
            for (var i = 0; i < Nodes.Count; i++)
            {
                if (Nodes[i].Guid == guid)
                    return i;
            }

            return -1;
        }
    }
}
