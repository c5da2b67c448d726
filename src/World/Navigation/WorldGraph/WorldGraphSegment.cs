/*
 * Models one square tile of the world navigation graph as a grid of terrain nodes plus a fixed 8x8
 * grid of dynamic sub-segments that hold nodes added at runtime. World x/z positions are turned
 * into local coordinates, terrain indices and sub-segment indices, each clamped into the tile.
 * Nearest-node and area queries then scan only the grid cells near those indices. Dynamic nodes
 * are added only while the tile is active, and each is wired to nearby nodes with connections in
 * both directions, picked either by distance or with cardinal directions first. Deactivation
 * clears every connection, rebuilds empty node arrays and empties the guid map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pathfinding;
using Pathfinding.Util;
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.World.Navigation.WorldGraph
{
    public sealed class WorldGraphSegment
    {
        public delegate void OnWorldGraphSegmentActivated(WorldGraphSegment segment);
        /// <summary>
        /// Raised by OnActivate only when the segment goes from inactive to active.
        /// </summary>
        public event OnWorldGraphSegmentActivated WorldGraphActivatedEvent;

        /// <summary>
        /// The sub-segment grid is always 8x8 whatever Dimensions is; the side length of each
        /// sub-segment is derived from this count.
        /// </summary>
        public const int DynamicSegmentsPerDimension = 8;

        /// <summary>
        /// Indexed [x, z] and sized NodesPerDimension on each side by ResetNodes; slots start out
        /// null.
        /// </summary>
        public WorldGraphNode[,]          TerrainNodes;
        /// <summary>
        /// Indexed [x, z] with DynamicSegmentsPerDimension on each side; ResetNodes puts an empty
        /// segment in every slot, so code that indexes it within range finds a segment.
        /// </summary>
        public WorldGraphDynamicSegment[,] DynamicNodes;

        /// <summary>
        /// Maps a dynamic node's guid to the sub-segment holding it, so guid lookups and removals
        /// skip a spatial search. AddDynamicNode fills it and OnDeactivate clears it.
        /// </summary>
        private Dictionary<Guid, WorldGraphDynamicSegment> DynamicNodeMap = new();

        /// <summary>
        /// Tile coordinates within the graph's grid of segments; each is multiplied by Dimensions
        /// to get the world offset of the tile's minimum corner.
        /// </summary>
        public  int IndexX;
        public  int IndexZ;
        /// <summary>
        /// Side length of the square tile in world units.
        /// </summary>
        public  int Dimensions;
        private int DynamicSegmentDimensions; // Each dynamic segment represents an NxN section of the overall segment
        public  int WorldOffsetX;
        public  int WorldOffsetZ;
        public  Bounds Bounds;

        /// <summary>
        /// Spacing in world units between neighbouring terrain nodes; the divisor that turns local
        /// coordinates into terrain indices.
        /// </summary>
        public int StepSize;
        public int NodesPerDimension;
        /// <summary>
        /// Changed only by OnActivate and OnDeactivate. Queries and AddDynamicNode return empty or
        /// default results while it is false.
        /// </summary>
        public bool              Active { get; private set; }

        public WorldGraphSegment NeighborLeft;
        public WorldGraphSegment NeighborRight;
        public WorldGraphSegment NeighborTop;
        public WorldGraphSegment NeighborBottom;


        /// <summary>
        /// Example: indexX 2, indexZ 0, dimensions 100, step 4 gives NodesPerDimension 25,
        /// WorldOffsetX 200, WorldOffsetZ 0, and a tile covering x in [200, 300) and z in [0, 100).
        /// </summary>
        public WorldGraphSegment(int indexX, int indexZ, int dimensions, int gridStepSize)
        {
            IndexX = indexX;
            IndexZ = indexZ;
            Dimensions = dimensions;
            StepSize = gridStepSize;

            // Integer division drops any remainder. With dimensions 100 and step 3 there are 33
            // nodes per side, and local coordinate 99 gives 33, which TransformWorldToIndex clamps
            // to index 32.
            NodesPerDimension         = dimensions / StepSize;
            // Also integer division; with Dimensions 100 each sub-segment covers 12 units, so
            // local coordinates 96..99 are clamped into the last sub-segment of the 8x8 array.
            DynamicSegmentDimensions  = Dimensions / DynamicSegmentsPerDimension;

            // Tiles sit edge to edge, so tile N on an axis starts at N * dimensions.
            WorldOffsetX = IndexX * dimensions;
            WorldOffsetZ = IndexZ * dimensions;

            // The box is centred on the tile and is 100000 units tall, so height barely limits
            // intersection tests. dimensions / 2 is integer division, so an odd side length puts
            // the centre half a unit low.
            Bounds = new Bounds(
                new Vector3(WorldOffsetX + dimensions / 2, 0, WorldOffsetZ + dimensions / 2),
                new Vector3(Dimensions, 100000, Dimensions));

            // Builds the empty node arrays at the size computed above.
            ResetNodes();
        }

        /// <summary>
        /// True when the other bounds' centre lies in the half-open tile square. Otherwise the
        /// answer comes from Unity's axis-aligned intersection test against Bounds.
        /// </summary>
        public bool Overlaps(Bounds bounds)
        {
            if (IsPositionInSegment(bounds.center))
                return true;

            // corners arent important after checking if a point is inside the bounds. the only case where
            // corners are needed is if one bounds fully encompasses the other, but not in
            // this case because we know a point must be inside the bounds.

            return Bounds.Intersects(bounds);
        }

        /// <summary>
        /// Replaces both arrays instead of clearing them. Terrain slots start null and each dynamic
        /// slot gets a fresh, empty segment.
        /// </summary>
        private void ResetNodes()
        {
            TerrainNodes  = new WorldGraphNode[NodesPerDimension, NodesPerDimension];
            DynamicNodes  = new WorldGraphDynamicSegment[DynamicSegmentsPerDimension, DynamicSegmentsPerDimension];

            for (var y = 0; y < DynamicSegmentsPerDimension; y++)
            {
                for (var x = 0; x < DynamicSegmentsPerDimension; x++)
                {
                    DynamicNodes[x, y] = new WorldGraphDynamicSegment();
                }
            }
        }

        /// <summary>
        /// Looks at array lengths only, not at their contents. ResetNodes always makes an 8x8
        /// DynamicNodes array, so the result is true once construction has finished.
        /// </summary>
        public bool HasNodes() => TerrainNodes.Length > 0 || DynamicNodes.Length > 0;

        /// <summary>
        /// Returns 0 when inactive. Otherwise it adds the count of terrain array slots (25 x 25 =
        /// 625 in the constructor example, null slots included) to the node counts of all 64
        /// sub-segments.
        /// </summary>
        public int CountNodes()
        {
            if (!Active)
                return 0;

            var countTerrainNodes = TerrainNodes.GetLength(0) * TerrainNodes.GetLength(1);

            var countDynamicNodes = 0;
            for (var y = 0; y < DynamicSegmentsPerDimension; y++)
            {
                for (var x = 0; x < DynamicSegmentsPerDimension; x++)
                {
                    countDynamicNodes += DynamicNodes[x, y].Nodes.Count;
                }
            }

            return countTerrainNodes + countDynamicNodes;
        }

        /// <summary>
        /// Half-open on both axes and ignores y. With offset 200 and dimensions 100, x = 200 is
        /// inside and x = 300 is not, so a point on a shared edge belongs to one tile only.
        /// </summary>
        public bool IsPositionInSegment(Vector3 position)
        {
            return position.x >= WorldOffsetX && position.x < WorldOffsetX + Dimensions &&
                   position.z >= WorldOffsetZ && position.z < WorldOffsetZ + Dimensions;
        }

        /// <summary>
        /// Returns (null, Vector3.zero, float.MaxValue) when inactive. Otherwise it compares the
        /// best terrain candidate with the best dynamic candidate, and terrain wins a tie. When
        /// neither search finds anything, both distances are float.MaxValue and the empty terrain
        /// result is returned.
        /// </summary>
        public (WorldGraphNode, Vector3, float) FindNearestNode(Vector3 position, float maxDistanceSqr)
        {
            if (!Active)
                return (null, Vector3.zero, float.MaxValue);

            var (nearestTerrainNode, terrainPosition, terrainDistanceSqr)   = GetNearestTerrainNode(position, maxDistanceSqr);
            var (nearestDynamicNode, dynamicPosition, dynamicDistanceSqr)   = GetNearestDynamicNode(position, maxDistanceSqr);

            if (terrainDistanceSqr <= dynamicDistanceSqr)
            {
                return (nearestTerrainNode, terrainPosition, terrainDistanceSqr);
            }

            return (nearestDynamicNode, dynamicPosition, dynamicDistanceSqr);
        }

        public (int x, int z) TransformWorldToIndex(Vector3 positionWS) => TransformWorldToIndex(positionWS.x, positionWS.z);
        /// <summary>
        /// Example with offset 200, step 4 and 25 nodes per side: x = 263.7 gives local 63 and
        /// index 15, and x = 350 clamps to local 99 and index 24. The Min keeps the remainder
        /// column in range.
        /// </summary>
        public (int x, int z) TransformWorldToIndex(float x, float z)
        {
            var (localX, localZ) = TransformWorldToLocal(x, z);
            return (Mathf.Min(localX / StepSize, NodesPerDimension - 1), Mathf.Min(localZ / StepSize, NodesPerDimension - 1));
        }

        public (int x, int z) TransformWorldToLocal(Vector3 positionWS) => TransformWorldToLocal(positionWS.x, positionWS.z);
        /// <summary>
        /// Casts to int before subtracting the offset, then clamps to [0, Dimensions - 1].
        /// Positions outside the tile therefore snap to the nearest edge cell and are never
        /// rejected. With offset 200, x = 150 gives 0 and x = 420 gives 99.
        /// </summary>
        public (int x, int z) TransformWorldToLocal(float x, float z)
        {
            var localX = Mathf.Clamp((int)x - WorldOffsetX, 0, Dimensions - 1);
            var localZ = Mathf.Clamp((int)z - WorldOffsetZ, 0, Dimensions - 1);
            return (localX, localZ);
        }

        /// <summary>
        /// Same clamped local coordinates as the terrain path, but divided by the sub-segment size
        /// instead of StepSize.
        /// </summary>
        private (int indexX, int indexZ) TransformWorldToSubSegmentIndex(float x, float z)
        {
            var (localX, localZ) = TransformWorldToLocal(x, z);
            return TransformLocalToSubSegmentIndex(localX, localZ);
        }

        /// <summary>
        /// Example with Dimensions 64: sub-segments are 8 units wide, local 37 maps to index 4 and
        /// local 63 to index 7. The Min catches the remainder columns that integer division leaves
        /// when Dimensions is not a multiple of 8.
        /// </summary>
        private (int indexX, int indexZ) TransformLocalToSubSegmentIndex(int localX, int localZ) =>
            (Mathf.Min(localX / DynamicSegmentDimensions, DynamicSegmentsPerDimension - 1),
             Mathf.Min(localZ / DynamicSegmentDimensions, DynamicSegmentsPerDimension - 1));


        /// <summary>
        /// Looks only at the eight fixed cells listed below, around the index under the target, so
        /// a walkable node farther away is not found even if it lies within maxDistanceSqr. Returns
        /// (null, Vector3.zero, float.MaxValue) when no listed node qualifies.
        /// </summary>
        private (WorldGraphNode node, Vector3 position, float distanceSqr) GetNearestTerrainNode(Vector3 targetPosition, float maxDistanceSqr)
        {
            var (indexX, indexZ) = TransformWorldToIndex(targetPosition);
            
            // Get nearest within 8 neighbors
            var nodes = new []
            {
                TryGetTerrainNode(indexX,     indexZ),
                TryGetTerrainNode(indexX,     indexZ + 1),
                TryGetTerrainNode(indexX + 1, indexZ + 1),
                TryGetTerrainNode(indexX + 1, indexZ),
                TryGetTerrainNode(indexX + 1, indexZ - 1),
                TryGetTerrainNode(indexX,     indexZ - 1),
                TryGetTerrainNode(indexX - 1, indexZ - 1),
                TryGetTerrainNode(indexX - 1, indexZ)
            };

            WorldGraphNode closestNode     = null;
            var closestNodePos             = Vector3.zero;
            var closestDistanceSqr         = float.MaxValue;

            // Candidates that are out of range or unfilled come back null from TryGetTerrainNode
            // and are skipped along with unwalkable ones.
            for (var i = 0; i < nodes.Length; i++)
            {
                if (nodes[i] == null || !nodes[i].Walkable)
                    continue;

                var distanceSqr = nodes[i].MagnitudeSquaredTo(targetPosition);
                
                // Written as !(d <= max) so a NaN distance is also rejected. Only a strictly
                // smaller distance replaces the best, so the first qualifying cell in the list
                // order wins ties.
                if (distanceSqr >= closestDistanceSqr || !(distanceSqr <= maxDistanceSqr))
                    continue;

                closestDistanceSqr    = distanceSqr;
                closestNodePos        = (Vector3)nodes[i].position;
                closestNode           = nodes[i];
            }

            return (closestNode, closestNodePos, closestDistanceSqr);
        }

        /// <summary>
        /// Bounds-checked array read; returns null for any index outside 0..NodesPerDimension - 1
        /// and passes through null slots.
        /// </summary>
        private WorldGraphNode TryGetTerrainNode(int indexX, int indexZ)
        {
            if (indexX < 0 || indexZ < 0 || indexX >= NodesPerDimension || indexZ >= NodesPerDimension)
                return null;

            return TerrainNodes[indexX, indexZ];
        }

        /// <summary>
        /// Same cell pattern as the terrain search, one level up. Each listed sub-segment reports
        /// its own nearest walkable node, and the closest one within maxDistanceSqr is kept.
        /// </summary>
        private (WorldGraphNode node, Vector3 position, float distanceSqr) GetNearestDynamicNode(Vector3 targetPosition, float maxDistanceSqr)
        {
            var (subSegX, subSegZ) = TransformWorldToSubSegmentIndex(targetPosition.x, targetPosition.z);

            var subSegments = new[]
            {
                TryGetNearestDynamicSegment(subSegX, subSegZ),
                TryGetNearestDynamicSegment(subSegX, subSegZ + 1),
                TryGetNearestDynamicSegment(subSegX + 1, subSegZ + 1),
                TryGetNearestDynamicSegment(subSegX + 1, subSegZ),
                TryGetNearestDynamicSegment(subSegX + 1, subSegZ - 1),
                TryGetNearestDynamicSegment(subSegX, subSegZ - 1),
                TryGetNearestDynamicSegment(subSegX - 1, subSegZ - 1),
                TryGetNearestDynamicSegment(subSegX - 1, subSegZ),
            };

            WorldGraphNode closestNode     = null;
            var closestNodePos             = Vector3.zero;
            var closestDistanceSqr         = float.MaxValue;

            for (var i = 0; i < subSegments.Length; i++)
            {
                if (subSegments[i] == null)
                    continue;

                var (node, distance) = subSegments[i].GetNearestNodeTo(targetPosition);

                // A sub-segment with no walkable node reports float.MaxValue. That fails the >=
                // test against the initial float.MaxValue, so a null node is never dereferenced
                // below.
                if (distance >= closestDistanceSqr || !(distance <= maxDistanceSqr))
                    continue;

                closestDistanceSqr    = distance;
                closestNodePos        = (Vector3)node.position;
                closestNode           = node;
            }

            return (closestNode, closestNodePos, closestDistanceSqr);
        }

        /// <summary>
        /// Bounds-checked array read: any index outside 0..7 on either axis gives null.
        /// </summary>
        private WorldGraphDynamicSegment TryGetNearestDynamicSegment(int indexX, int indexZ)
        {
            if (indexX < 0 || indexX >= DynamicSegmentsPerDimension ||
                indexZ < 0 || indexZ >= DynamicSegmentsPerDimension)
                return null;

            return DynamicNodes[indexX, indexZ];
        }

        /// <summary>
        /// Idempotent; the event fires only on the transition to active.
        /// </summary>
        public void OnActivate()
        {
            if (Active)
                return;

            Active = true;
            WorldGraphActivatedEvent?.Invoke(this);
        }

        /// <summary>
        /// Idempotent; a second call does nothing because Active is already false.
        /// </summary>
        public void OnDeactivate()
        {
            if (!Active)
                return;

            Active = false;

            // In some instances the nodes will might cache a hash and do a first in first out removal of their conencted ndoes hash
            // This makes it difficult to maintain symmetric connections, so we need to remove these connections forcefully.
            for (var y = 0; y < NodesPerDimension; y++)
            {
                for (var x = 0; x < NodesPerDimension; x++)
                {
                    // Connections are cleared here, before ResetNodes replaces the arrays, because
                    // afterwards these node objects can no longer be reached through this segment.
                    TerrainNodes[x, y].ClearConnections(true);
                }
            }

            for (var y = 0; y < DynamicSegmentsPerDimension; y++)
            {
                for (var x = 0; x < DynamicSegmentsPerDimension; x++)
                {
                    var segment = DynamicNodes[x, y];

                    // Defensive skip for a missing segment or node list.
                    if (segment?.Nodes == null)
                        continue;

                    for (var i = 0; i < segment.Nodes.Count; i++)
                    {
                        segment.Nodes[i].ClearConnections(true);
                    }
                }
            }

            // Replaces both arrays, so all terrain and dynamic nodes are dropped; DynamicNodeMap
            // is cleared so no old guids map to the discarded segments.
            ResetNodes();
            DynamicNodeMap.Clear();
        }

        /// <summary>
        /// Turns the bounds corners into index ranges for each grid and scans only those cells. A
        /// node is kept when bounds.Contains its position. When minDistance is non-zero, a node
        /// closer than minDistance to the bounds centre is dropped first.
        /// </summary>
        public List<WorldGraphNode> GetNodes(Bounds bounds, bool fetchTerrainNodes = true, bool fetchDynamicNodes = true, float minDistance = 0f)
        {
            var effectiveNodes = new List<WorldGraphNode>();

            // The per-node distance test runs only when IsZero says minDistance is non-zero.
            var computeMinDistance = !MathUtils.IsZero(minDistance);
            
            if (fetchTerrainNodes)
            {
                // Clamping keeps both corners inside the array. Bounds that lie wholly to one side
                // of the tile collapse onto an edge row or column, and the Contains test then
                // rejects those nodes. Example: bounds at x 150..180 against offset 200 both map
                // to column 0.
                var (indexMinX, indexMinZ) = TransformWorldToIndex(bounds.min.x, bounds.min.z);
                var (indexMaxX, indexMaxZ) = TransformWorldToIndex(bounds.max.x, bounds.max.z);

                for (var y = indexMinZ; y <= indexMaxZ; y++)
                {
                    for (var x = indexMinX; x <= indexMaxX; x++)
                    {
                        var node = TerrainNodes[x, y];

                        var position = (Vector3)node.position;
                        if (computeMinDistance && Vector3.Distance(bounds.center, position) < minDistance)
                            continue;

                        if (bounds.Contains(position))
                            effectiveNodes.Add(node);
                    }
                }
            }

            if (fetchDynamicNodes)
            {
                // Dynamic nodes sit in the sub-segment under their own position, so scanning the
                // sub-segments under the corners covers every node the bounds can contain.
                var (indexMinX, indexMinZ) = TransformWorldToSubSegmentIndex(bounds.min.x, bounds.min.z);
                var (indexMaxX, indexMaxZ) = TransformWorldToSubSegmentIndex(bounds.max.x, bounds.max.z);

                for (var y = indexMinZ; y <= indexMaxZ; y++)
                {
                    for (var x = indexMinX; x <= indexMaxX; x++)
                    {
                        var segment = DynamicNodes[x, y];

                        if (segment.Nodes.Count == 0)
                            continue;

                        foreach (var node in segment.Nodes)
                        {
                            var position = (Vector3)node.position;
                            if (computeMinDistance && Vector3.Distance(bounds.center, position) < minDistance)
                                continue;

                            if (bounds.Contains(position))
                                effectiveNodes.Add(node);
                        }
                    }
                }
            }

            return effectiveNodes;
        }

        /// <summary>
        /// Returns an empty list when minDistance &gt;= radius, because the ring between the two
        /// distances is empty. Otherwise it queries the cube of side 2 * radius and keeps only
        /// candidates inside the sphere.
        /// </summary>
        public List<WorldGraphNode> GetNodes(Vector3 center, float radius, bool fetchTerrainNodes = true, bool fetchDynamicNodes = true, float minDistance = 0f)
        {
            if (minDistance >= radius)
                return new List<WorldGraphNode>();

            var diameter = radius * 2;

            var bounds = new Bounds(center, new Vector3(diameter, diameter, diameter));
            var candidates = GetNodes(bounds, fetchTerrainNodes, fetchDynamicNodes, minDistance);

            // Iterates backwards so RemoveAt does not shift unvisited elements. Example: radius 5
            // at (10, 0, 10), a node at (14, 0, 14) is inside the cube, but its distance of about
            // 5.66 is greater than 5, so it is removed.
            for (var i = candidates.Count - 1; i >= 0; i--)
            {
                var candidate = candidates[i];
                var distance = Vector3.Distance(center, (Vector3)candidate.position);

                // Remove elements beyond effective range
                if (distance > radius)
                    candidates.RemoveAt(i);
            }

            return candidates;
        }

        /// <summary>
        /// Returns true whenever the guid is in the map; the bool returned by RemoveNode is not
        /// checked.
        /// </summary>
        public bool TryRemoveDynamicNode(Guid guid)
        {
            if (DynamicNodeMap.TryGetValue(guid, out var segment))
            {
                segment.RemoveNode(guid);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns null when the guid is not mapped or when the mapped segment no longer holds it.
        /// </summary>
        public WorldGraphNode TryGetDynamicNode(Guid guid)
        {
            if (!DynamicNodeMap.TryGetValue(guid, out var segment))
                return null;

            return segment.GetNode(guid);
        }

        /// <summary>
        /// Does nothing when inactive. The new node is linked before it is stored in its
        /// sub-segment, so the two GetNodes searches below cannot return the node itself. Terrain
        /// and dynamic candidates use separate radius and minimum distance values from the request;
        /// they are merged, sorted by distance and then connected.
        /// </summary>
        public void AddDynamicNode(Guid guid, Vector3 position, WorldGraphNodeRequest request, int collisionMask)
        {
            if (!Active)
                return;

            // Indices come from clamped local coordinates, so a position outside the tile goes
            // into the nearest edge sub-segment.
            var (localX, localZ) = TransformWorldToSubSegmentIndex(position.x, position.z);

            var targetSegment = TryGetNearestDynamicSegment(localX, localZ);

            if (targetSegment == null)
                return;

            // Add node to correct dynamic segment WITHIN this  world graph segment
            var node = new WorldGraphNode(AstarPath.active, this, WorldGraphNode.WorldGraphNodeType.Dynamic, guid)
            {
                position = (Int3)position,
                Walkable = true,
            };

            // Connect it to nearby terrain nodes
            var nearbyNodes = new List<WorldGraphNode>();

            // Get nodes only along the terrain
            nearbyNodes.AddRange(GetNodes(position, request.MaxDistanceToTerrainNode, true, false, request.MinDistanceToTerrainNode));
            
            // Also get any nearby dynamic nodes
            nearbyNodes.AddRange(GetNodes(position, request.MaxDistanceToDynamicNode, false, true, request.MinDistanceToDynamicNode));

            SortProspectiveConnections(position, nearbyNodes, request);
            ConnectDynamicToNearbyNodes(node, nearbyNodes, request, collisionMask);

            // The node joins the list only after its connections exist, so nearest-node queries
            // never see it half connected.
            targetSegment.Nodes.Add(node);

            // Recorded last; TryGetDynamicNode and TryRemoveDynamicNode find the node through this
            // entry.
            DynamicNodeMap[node.Guid] = targetSegment;
        }

        /// <summary>
        /// Sorts in place, nearest first, by Euclidean distance from position. In both connection
        /// strategies, nearer candidates therefore claim the connection budgets first.
        /// </summary>
        private void SortProspectiveConnections(Vector3 position, List<WorldGraphNode> nearbyNodes, WorldGraphNodeRequest request)
        {
            // There should only be at most 8ish results, but if we end up with
            // lots we need to be efficient with sorting
            nearbyNodes.Sort((WorldGraphNode a, WorldGraphNode b) => 
            {
                var posA = (Vector3)a.position;
                var posB = (Vector3)b.position;
                var distanceA = Vector3.Distance(position, posA);
                var distanceB = Vector3.Distance(position, posB);

                return distanceA.CompareTo(distanceB);
            });
        }

        /// <summary>
        /// FavorCardinalDirections picks the strategy; both take the same budgets from the request.
        /// </summary>
        private void ConnectDynamicToNearbyNodes(WorldGraphNode node, List<WorldGraphNode> nearbyNodes, WorldGraphNodeRequest request, int collisionMask)
        {
            if (request.FavorCardinalDirections)
            {
                ConnectDynamicToNearbyNodesCardinalPriority(node, nearbyNodes, request, collisionMask);
                return;
            }

            ConnectDynamicToNearbyNodesDistanceOnly(node, nearbyNodes, request, collisionMask);
        }

        /// <summary>
        /// Walks the candidates in sorted order and skips any that CanConnectTo rejects or whose
        /// per-type or total budget is used up. It keeps scanning after one type's budget is full,
        /// so a later candidate of the other type can still connect. Example: MaxTerrain 2,
        /// MaxDynamic 2, MaxConnections 3 with candidates T, T, T, D connects T, T, skips the third
        /// T and connects D.
        /// </summary>
        private void ConnectDynamicToNearbyNodesDistanceOnly(WorldGraphNode node, List<WorldGraphNode> nearbyNodes, WorldGraphNodeRequest request, int collisionMask)
        {
            var outgoingTerrainConnections = 0;
            var outgoingDynamicConnections = 0;

            foreach (var p in nearbyNodes)
            {
                if (!p.CanConnectTo(node, request))
                    continue;

                if (p.NodeType == WorldGraphNode.WorldGraphNodeType.Terrain)
                {
                    if (outgoingTerrainConnections >= request.MaxTerrainConnections)
                        continue;
                }

                if (p.NodeType == WorldGraphNode.WorldGraphNodeType.Dynamic)
                {
                    if (outgoingDynamicConnections >= request.MaxDynamicConnections)
                        continue;
                }

                // The total check runs before the per-type counters are incremented, so only
                // actual connections consume budget.
                if (outgoingTerrainConnections + outgoingDynamicConnections >= request.MaxConnections)
                    continue;

                if (p.NodeType == WorldGraphNode.WorldGraphNodeType.Terrain)
                    outgoingTerrainConnections++;
                else if (p.NodeType == WorldGraphNode.WorldGraphNodeType.Dynamic)
                    outgoingDynamicConnections++;

                // Actually connect the nodes
                var cost = (uint)(p.position - node.position).costMagnitude;

                // The edge is added on both nodes with the same cost, so the connection is
                // symmetric. Only the new node gets UpdateConnectionTo, using the index returned
                // by its own AddConnection.
                int oneWayDirectionIndex = node.AddConnection(p, cost);
                p.AddConnection(node, cost);

                // This is used to cache some data out of the hot path, but we need node connections to be symmetrical
                // so that the forcefully pruned edges when offloading segments are identical when loaded once again.
                node.UpdateConnectionTo(oneWayDirectionIndex, collisionMask);
            }
        }

        /// <summary>
        /// Picks, from all candidates, the node with the highest and the lowest dot product against
        /// request.Forward and against request.Right. These up to four nodes are queued first,
        /// followed by the distance-sorted rest, and then connected in that order. Example: with
        /// Forward +z and Right +x, a node straight ahead gets forward dot 1 and a node to the left
        /// gets right dot -1.
        /// </summary>
        private void ConnectDynamicToNearbyNodesCardinalPriority(WorldGraphNode node, List<WorldGraphNode> nearbyNodes, WorldGraphNodeRequest request, int collisionMask)
        {
            if (nearbyNodes.Count == 0)
                return;

            // This is used to ensure there are nodes in 4 cardinal directions if they
            // exist, which addresses the issue of not having connections in a cardinal
            // direction if there is a closer connection in another direction but not all directions
            // are filled.

            WorldGraphNode highestForwardNode = null, highestRightNode = null;
            WorldGraphNode lowestForwardNode = null, lowestRightNode = null;
            // Starting at the ends of the dot range means only a strictly better dot replaces a
            // pick. A node at the same position normalises to zero and scores 0 on both axes.
            var highestForwardDot = -1.0f;
            var highestRightDot = -1.0f;
            var lowestForwardDot = 1.0f;
            var lowestRightDot = 1.0f;

            foreach (var p in nearbyNodes)
            {
                var direction = (Vector3)(p.position - node.position);
                var dirPoint = Vector3.Normalize(direction);

                var forwardDot = Vector3.Dot(request.Forward, dirPoint);
                var rightDot = Vector3.Dot(request.Right, dirPoint);

                if (forwardDot > highestForwardDot)
                {
                    highestForwardNode = p;
                    highestForwardDot = forwardDot;
                }

                if (forwardDot < lowestForwardDot)
                {
                    lowestForwardNode = p;
                    lowestForwardDot = forwardDot;
                }

                if (rightDot > highestRightDot)
                {
                    highestRightNode = p;
                    highestRightDot = rightDot;
                }

                if (rightDot < lowestRightDot)
                {
                    lowestRightNode = p;
                    lowestRightDot = rightDot;
                }
            }

            // Build a prioritized list, ensuring no duplicates
            var connectionList = new List<WorldGraphNode>(4);
            
            // Add cardinal nodes first
            connectionList.Add(highestForwardNode);
            connectionList.Add(lowestForwardNode);
            connectionList.Add(highestRightNode);
            connectionList.Add(lowestRightNode);

            // Add all nearby nodes (may include duplicates, which Distinct() will remove)
            connectionList.AddRange(nearbyNodes);

            // Remove duplicates while preserving priority (cardinal nodes first)
            var prioritizedConnections = connectionList.Distinct().ToList();

            // Unlike the distance-only path, each counter is raised when its type check passes,
            // and the total is tested only after a connection is made.
            var outgoingTerrainConnections = 0;
            var outgoingDynamicConnections = 0;

            foreach (var connectablePoint in prioritizedConnections)
            {
                if (!connectablePoint.CanConnectTo(node, request))
                    continue;

                if (connectablePoint.NodeType == WorldGraphNode.WorldGraphNodeType.Terrain)
                {
                    if (outgoingTerrainConnections >= request.MaxTerrainConnections)
                        continue;

                    outgoingTerrainConnections++;
                }
                else if (connectablePoint.NodeType == WorldGraphNode.WorldGraphNodeType.Dynamic)
                {
                    if (outgoingDynamicConnections >= request.MaxDynamicConnections)
                        continue;

                    outgoingDynamicConnections++;
                }

                // Actually connect the nodes
                var cost = (uint)(connectablePoint.position - node.position).costMagnitude;

                var oneWayDirectionIndex = node.AddConnection(connectablePoint, cost);
                connectablePoint.AddConnection(node, cost);

                // This is used to cache some data out of the hot path, but we need node connections to be symmetrical
                // so that the forcefully pruned edges when offloading segments are identical when loaded once again.
                node.UpdateConnectionTo(oneWayDirectionIndex, collisionMask);

                // The stop condition compares the total against MaxConnections.
                if (outgoingTerrainConnections + outgoingDynamicConnections >= request.MaxConnections)
                    return;
            }
        }

        /// <summary>
        /// Draws a flat box at y = 0 over the half-open tile square, in the active or inactive
        /// colour.
        /// </summary>
        public void DrawOutline(GraphGizmoHelper gizmos, Color activeColor, Color inactiveColor)
        {
            Bounds bounds = new();
            bounds.SetMinMax(
                new Vector3(WorldOffsetX, 0, WorldOffsetZ),
                new Vector3(WorldOffsetX + Dimensions, 0, WorldOffsetZ + Dimensions));

            gizmos.builder.WireBox(bounds, Active ? activeColor : inactiveColor);

        }

        /// <summary>
        /// Draws nothing when inactive. Otherwise it scans every terrain and dynamic node and draws
        /// those within maxDistance of the target by full 3D distance.
        /// </summary>
        public void DrawNodesAround(GraphGizmoHelper gizmos, Vector3 targetPosition, float maxDistance, Color walkableColor, Color unwalkableColor, Color orphanColor)
        {
            if (!Active)
                return;

            // Terrain Nodes
            for (var y = 0; y < NodesPerDimension; y++)
            {
                for (var x = 0; x < NodesPerDimension; x++)
                {
                    var node = TerrainNodes[x, y];

                    // Terrain slots can still be null after ResetNodes.
                    if (node == null)
                        continue;

                    var dist = Vector3.Distance(targetPosition, (Vector3)node.position);
                    if (dist > maxDistance)
                        continue;

                    node.DrawNode(gizmos, walkableColor, unwalkableColor, orphanColor);
                }
            }

            // Dynamic Nodes
            for (var y = 0; y < DynamicSegmentsPerDimension; y++)
            {
                for (var x = 0; x < DynamicSegmentsPerDimension; x++)
                {
                    var segment = DynamicNodes[x, y];
                    for (var i = 0; i < segment.Nodes.Count; i++)
                    {
                        var node = segment.Nodes[i];

                        if (node == null)
                            continue;

                        var dist = Vector3.Distance(targetPosition, (Vector3)node.position);
                        if (dist > maxDistance)
                            continue;

                        node.DrawNode(gizmos, walkableColor, unwalkableColor, orphanColor);
                    }
                }
            }
        }
    }
}
