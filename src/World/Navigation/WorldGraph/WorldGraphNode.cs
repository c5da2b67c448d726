/*
 * Defines a pathfinding point node that records its segment, whether it is a terrain node or a
 * dynamic node, and a Guid. It answers connectivity queries, appends links, draws debug gizmos and
 * uses physics queries to update its walkability and which links are open. ConnectionUpdatedAt
 * stores one frame stamp per connection index. UpdateConnectionTo raycasts to the neighbour, sets
 * the link's flags, stamps it, and then calls SetConnectionTo on the neighbour, which gives the
 * reverse link the same state and stamp. That stamp stops the neighbour from raycasting the same
 * pair again in that frame.
 */
using System;
using Pathfinding.Util;
using Unity.Mathematics;
using UnityEngine;
using IXNOREN.Utils;
using Color = UnityEngine.Color;
using Vector3 = UnityEngine.Vector3;
using PathFinding = Pathfinding;

namespace IXNOREN.World.Navigation.WorldGraph
{
    public sealed class WorldGraphNode : PathFinding.PointNode
    {
        public WorldGraphSegment Segment { get; }
        public WorldGraphNodeType NodeType { get; }
        /// <summary>
        /// Parallel to connections by index: the frame in which each link was last evaluated. It
        /// stays null until AddConnection or EnsureConnectionStamps creates it.
        /// </summary>
        public int[] ConnectionUpdatedAt { get; private set; }
        public Guid Guid { get; }
        
        public enum WorldGraphNodeType
        {
            Terrain,
            Dynamic,
        }
        
        public WorldGraphNode(AstarPath astar, WorldGraphSegment segment, WorldGraphNodeType type, System.Guid guid) : base(astar)
        {
            Guid = guid;
            Segment = segment;
            NodeType = type;
        }
        
        public WorldGraphNode(AstarPath astar, WorldGraphSegment segment, WorldGraphNodeType type) : base(astar)
        {
            Guid = Guid.NewGuid();
            Segment = segment;
            NodeType = type;
        }

        /// <summary>
        /// Like the overload that takes a node, this one returns false when there are no connections.
        /// </summary>
        public bool IsConnectedTo(WorldGraphSegment segment)
        {
            var connections = this.connections;
            if (connections == null)
                return false;

            // Only neighbours that are WorldGraphNodes are compared. The link flags are ignored,
            // so a closed link still counts.
            foreach (var connection in connections)
            {
                if (connection.node is WorldGraphNode node && node.Segment == segment)
                {
                    return true;
                }
            }
            
            return false;
        }
        
        /// <summary>
        /// The nodes are compared by reference. A closed link still counts as connected.
        /// </summary>
        public bool IsConnectedTo(WorldGraphNode node)
        {
            if (connections == null)
                return false;
            
            foreach (var connection in connections)
            {
                if (connection.node == node)
                {
                    return true;
                }
            }
            
            return false;
        }

        /// <summary>
        /// Copies the links into an array one element longer and puts the new link last. With 3
        /// existing links, the new array holds 4 and the method returns 3. Only this node changes;
        /// the neighbour gets no reverse link from this call.
        /// </summary>
        public int AddConnection(WorldGraphNode to, uint cost)
        {
            var connections = new PathFinding.Connection[this.connections == null ? 1 : this.connections.Length + 1];

            if (this.connections != null)
            {
                Array.Copy(this.connections, connections, this.connections.Length);
            }

            connections[^1].node = to;
            connections[^1].cost = cost;
            connections[^1].shapeEdgeInfo = Pathfinding.Connection.PackShapeEdgeInfo(true, true);
            
            this.connections = connections;

            // The stamp array is rebuilt with the current frame in every entry. As a result,
            // UpdateConnectionTo skips every link, old ones included, until the next frame.
            ConnectionUpdatedAt = new int[this.connections.Length];
            Array.Fill(ConnectionUpdatedAt, Time.frameCount);
            
            return this.connections.Length - 1;
        }

        public float MagnitudeSquaredTo(Vector3 positionWS)
        {
            var positionNode = (Vector3)position;
            return MathUtils.DistanceSq(positionNode.x, positionNode.y, positionNode.z, positionWS.x, positionWS.y, positionWS.z);
        }

        /// <summary>
        /// An orphan gets only a box. Otherwise a line is drawn for each link that has a node, has
        /// at least one direction flag and joins two walkable nodes. IsOrphan is false for
        /// unwalkable nodes, so the orphan box and the unwalkable box are never both drawn.
        /// </summary>
        public void DrawNode(GraphGizmoHelper gizmos, Color walkableColor, Color unwalkableColor, Color orphanColor)
        {
            if (IsOrphan())
            {
                gizmos.builder.WireBox((Vector3)position, new Vector3(0.15f, 0.15f, 0.15f), orphanColor);
            }
            else
            {
                foreach (var connection in connections)
                {
                    var node = connection.node;

                    if (node == null) continue;
                    if (!connection.isIncoming && !connection.isOutgoing) continue;
                    if (!Walkable || !node.Walkable) continue;
                    
                    if (!WorldGraph.DebugOptions.DrawAllTerrainConnections)
                    {
                        // A dot product of at least 0.9 keeps links within about 26 degrees of the
                        // configured direction, if that direction is a unit vector.
                        var dotRight = Vector3.Dot(((Vector3)node.position - (Vector3)position).normalized, WorldGraph.DebugOptions.DrawTerrainConnectionsAlongDirection);
                        if (dotRight < 0.9f)
                            continue;
                    }

                    Color color = walkableColor;
                    
                    gizmos.builder.Line((Vector3)position, (Vector3)node.position, color);
                }
            }
            
                
            if (!Walkable)
            {
                gizmos.builder.WireBox((Vector3)position, new Vector3(0.15f, 0.15f, 0.15f), unwalkableColor);
            }
        }

        /// <summary>
        /// The height difference is the only test applied.
        /// </summary>
        public bool CanConnectTo(WorldGraphNode other, WorldGraphNodeRequest request)
        {
            if (!CanConnectYVariance(other, request))
            {
                return false;
            }

            return true;
        }
        
        private bool CanConnectYVariance(WorldGraphNode other, WorldGraphNodeRequest request)
        {
            Vector3 a = (Vector3)position;
            Vector3 b = (Vector3)other.position;
            
            // The test is inclusive. Heights 3.2 and 4.0 with MaxYVariance 1.0 give 0.8, so the
            // link is allowed.
            return Mathf.Abs(a.y - b.y) <= request.MaxYVariance;
        }

        /// <summary>
        /// A node that does not have
        /// walkable connections based on
        /// their current state.
        /// </summary>
        public bool IsOrphan()
        {
            // An unwalkable node is never an orphan. A walkable node is an orphan when it has no
            // links or none of its neighbours is walkable. The link flags are not checked.
            if (!Walkable) return false;
            if (connections is not { Length: > 0 }) return true;

            foreach (var connection in connections)
            {
                if (connection.node?.Walkable is true)
                {
                    return false;
                }
            }

            return true;
        }

        public NavigationNodeDirection GetRelativeDirection(WorldGraphNode other, Vector3 forward, Vector3 right)
        {
            // The vector points from other towards this node, so the result gives this node's side
            // as seen from other.
            var direction = ((Vector3)(position - other.position)).xnz().normalized;
            
            var dotForward = Vector3.Dot(forward, direction);
            var dotRight = Vector3.Dot(right, direction);
            
            // A dot product above 0.9 in magnitude picks a cardinal direction. Otherwise the signs
            // pick a quadrant: for example, 0.8 with forward and 0.6 with right gives UpperRight.
            // A dotRight of exactly 0 falls to the Left variants.
            if (dotForward > 0.9f)
                return NavigationNodeDirection.Upper;
            
            if (dotForward < -0.9f)
                return NavigationNodeDirection.Lower;
            
            if (dotRight > 0.9f)
                return NavigationNodeDirection.Right;
            
            if (dotRight < -0.9f)
                return NavigationNodeDirection.Left;
            
            if (dotForward >= 0f)
            {
                if (dotRight > 0f)
                    return NavigationNodeDirection.UpperRight;
                else
                {
                    return NavigationNodeDirection.UpperLeft;
                }
            }
            else
            {
                if (dotRight > 0f)
                    return NavigationNodeDirection.LowerRight;
                else
                {
                    return NavigationNodeDirection.LowerLeft;
                }
            }
        }

        public void UpdateWalkability(int collisionMask)
        {
            var center = (Vector3)position;
            // A sphere of radius 0.5 centred 0.5 above the node sits with its bottom at the node's
            // height.
            center.y += 0.5f;
            
            Walkable = !PhysicsUtils.IsThereSphereOverlap(center, 0.5f, collisionMask, false);
        }
        
        /// <summary>
        /// Each index may still be skipped because of its frame stamp or because both ends are
        /// terrain nodes.
        /// </summary>
        public void UpdateConnections(int collisionMask)
        {
            if (connections == null)
                return;

            for (int i = 0; i < connections.Length; i++)
            {
                UpdateConnectionTo(i, collisionMask);
            }
        }

        public void UpdateConnectionTo(WorldGraphNode other, int collisionMask)
        {
            if (connections == null)
                return;
            
            for (int i = 0; i < connections.Length; i++)
            {
                // Only the first link to other is updated.
                if (connections[i].node == other)
                {
                    UpdateConnectionTo(i, collisionMask);
                    return;
                }
            }
        }
        
        public void UpdateConnectionTo(int index, int collisionMask)
        {
            if (connections == null || connections.Length <= index)
                return;
            
            // Nodes whose links were written directly by the generation job get their stamp
            // array allocated here on first use.
            EnsureConnectionStamps();
            // A link already handled this frame, including one mirrored by a neighbour through
            // SetConnectionTo, is not raycast again.
            if (ConnectionUpdatedAt[index] == Time.frameCount)
                return;
            
            var to = (connections[index].node as WorldGraphNode)!;

            // Terrain-to-terrain links return before stamping, so they keep the open state set
            // when they were generated.
            if (NodeType == WorldGraphNode.WorldGraphNodeType.Terrain && to.NodeType == WorldGraphNode.WorldGraphNodeType.Terrain)
                return;
            
            var start = (Vector3)position;
            var end = ((Vector3)to.position) - start;
            // The direction is normalised and the distance capped at the gap, so the ray stops at
            // the neighbour.
            var hits = Physics.RaycastAll(start, end.normalized, end.magnitude, collisionMask);
            
            var openPath = true;
            
            if (hits != null)
            {
                foreach (var hit in hits)
                {
                    // A hit closes the path only if its object is on layer 13 or has
                    // BlocksNavigation on it or on a parent. Any other hit inside the mask is
                    // ignored.
                    if (hit.collider.gameObject.layer == 13 || 
                        hit.collider.gameObject.GetComponentInParent<BlocksNavigation>() != null)
                    {
                        openPath = false;
                        break;
                    }
                }
            }

            // Both flags get the same value, so the link becomes either fully open or fully
            // closed.
            connections[index].shapeEdgeInfo = Pathfinding.Connection.PackShapeEdgeInfo(openPath, openPath);
            // After stamping, the neighbour's reverse link gets the same state and stamp.
            ConnectionUpdatedAt[index] = Time.frameCount;
            
            ((connections[index].node as WorldGraphNode)!).SetConnectionTo(this, openPath);
        }

        /// <summary>
        /// Updates the first link to connectionTo. The stamp makes this node skip that link in its
        /// own UpdateConnectionTo for the rest of the frame. If there is no reverse link, nothing
        /// happens.
        /// </summary>
        public void SetConnectionTo(WorldGraphNode connectionTo, bool active)
        {
            if (connections == null)
                return;

            for (var i = 0; i < connections.Length; i++)
            {
                var connection = connections[i];

                if (connection.node == connectionTo)
                {
                    connections[i].shapeEdgeInfo = Pathfinding.Connection.PackShapeEdgeInfo(active, active);
                    EnsureConnectionStamps();
                    ConnectionUpdatedAt[i] = Time.frameCount;
                    return;
                }
            }
        }

        private void EnsureConnectionStamps()
        {
            if (ConnectionUpdatedAt != null)
                return;

            // Unity's frameCount starts at 0, so -1 never matches it, and every link is evaluated
            // on its first update.
            ConnectionUpdatedAt = new int[connections.Length];
            Array.Fill(ConnectionUpdatedAt, -1);
        }
    }
}
