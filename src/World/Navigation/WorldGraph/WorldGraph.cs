/*
 * Builds and maintains a navigation graph for the pathfinding library over a square grid of
 * segments, one per terrain tile of the world. A scan returns a promise whose Apply runs
 * StartGeneration. That call creates the segments, links each to its grid neighbors, generates
 * terrain nodes for segments whose terrain is in memory, and then joins edge nodes across segment
 * borders. Later graph updates activate or deactivate single segments and refresh walkability
 * inside bounds, while the request methods add, remove and connect dynamic nodes found by GUID.
 * Nearest-node queries and debug drawing look only at a point's segment and the three neighbors
 * nearest its quadrant.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Pathfinding;
using Pathfinding.Drawing;
using Pathfinding.Util;
using UnityEngine;
using IXNOREN.Utils;
using Color = UnityEngine.Color;
using Debug = UnityEngine.Debug;

#endregion

namespace IXNOREN.World.Navigation.WorldGraph
{
    /// <summary>
    /// Nodes are stored in the segments rather than here, so counting, enumeration and GUID lookup
    /// all loop over GraphSegments.
    /// </summary>
    public sealed class WorldGraph : NavGraph, IUpdatableGraph
    {
        /// <summary>
        /// Scan result handed to the pathfinder; nothing is built until the pathfinder calls Apply.
        /// </summary>
        private class WorldGraphUpdatePromise : IGraphUpdatePromise
        {
            public WorldGraph Graph { get; }

            public WorldGraphUpdatePromise(WorldGraph graph)
            {
                Graph = graph;
            }

            public void Apply(IGraphUpdateContext context)
            {
                Graph.StartGeneration();
            }
        }

        /// <summary>
        /// Static switches shared by every WorldGraph instance; DrawGraph gates OnDrawGizmos
        /// entirely.
        /// </summary>
        public static class DebugOptions
        {
            public static bool DrawGraph = false;
            public static bool DrawAllTerrainConnections = true;

            public static Vector3 DrawTerrainConnectionsAlongDirection =
                new(1, 0, 0);
        }

        #region Public

        /// <summary>
        /// Supplies the terrain, segment counts and world dimensions; StartGeneration refuses to
        /// run while its Terrain is null.
        /// </summary>
        public Arda World;

        /// <summary>
        /// Becomes true only at the end of a successful StartGeneration; nothing in this class sets
        /// it back to false.
        /// </summary>
        public bool Ready { get; private set; }

        /// <summary>
        /// Passed unchanged to every segment constructor.
        /// </summary>
        public int GridStepSize = 1;

        /// <summary>
        /// Mask handed to dynamic node placement and to walkability and connection checks.
        /// </summary>
        public int CollisionMask = LayerMasks.Only(0, 13);

        public Vector2? DrawTerrainNodeDirection { get; set; }

        #endregion

        #region Private

        /// <summary>
        /// Indexed [x, z] and sized TerrainsPerDimensions in both dimensions; null until
        /// StartGeneration, and its non-null state is what makes StartGeneration refuse a second
        /// run.
        /// </summary>
        private WorldGraphSegment[,] GraphSegments;

        #endregion

        #region Overridden

        /// <summary>
        /// The null check must come first because HasNodes indexes the array without one.
        /// </summary>
        public override bool isScanned => GraphSegments != null && HasNodes();

        /// <summary>
        /// Stops at the first segment that reports nodes, so at worst it asks each segment once.
        /// </summary>
        public bool HasNodes()
        {
            var segments = GraphSegments;
            var maxX = segments.GetUpperBound(0);
            var maxY = segments.GetUpperBound(1);

            for (var x = segments.GetLowerBound(0); x <= maxX; x++)
            {
                for (var y = segments.GetLowerBound(1); y <= maxY; y++)
                {
                    if (segments[x, y].HasNodes())
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public override int CountNodes()
        {
            var nodes = 0;

            for (var y = 0; y < GraphSegments.GetLength(1); y++)
            {
                for (var x = 0; x < GraphSegments.GetLength(0); x++)
                {
                    nodes += GraphSegments[x, y].CountNodes();
                }
            }

            return nodes;
        }

        /// <summary>
        /// Visits only non-null, active segments: first every non-null terrain node, then every
        /// node held in the 8 by 8 grid of dynamic node buckets, skipping buckets whose node list
        /// is null.
        /// </summary>
        public override void GetNodes(Action<GraphNode> action)
        {
            for (var y = 0; y < GraphSegments.GetLength(1); y++)
            {
                for (var x = 0; x < GraphSegments.GetLength(0); x++)
                {
                    var segment = GraphSegments[x, y];
                    if (segment == null || !segment.Active)
                    {
                        continue;
                    }

                    for (var z = 0; z < segment.NodesPerDimension; z++)
                    {
                        for (var w = 0; w < segment.NodesPerDimension; w++)
                        {
                            var node = segment.TerrainNodes[w, z];
                            if (node == null)
                            {
                                continue;
                            }

                            action(node);
                        }
                    }

                    for (var z = 0; z < 8; z++)
                    {
                        for (var w = 0; w < 8; w++)
                        {
                            var node = segment.DynamicNodes[w, z];
                            if (node?.Nodes == null)
                            {
                                continue;
                            }

                            for (var v = 0; v < node.Nodes.Count; v++)
                            {
                                action(node.Nodes[v]);
                            }
                        }
                    }
                }
            }
        }

        protected override void OnDestroy()
        {
        }
        protected override void DestroyAllNodes()
        {
        }

        /// <summary>
        /// Builds nothing itself; generation happens only when the returned promise's Apply runs.
        /// </summary>
        protected override IGraphUpdatePromise ScanInternal(bool async)
        {
            return new WorldGraphUpdatePromise(this);
        }

        #endregion

        #region Generation

        /// <summary>
        /// Returns false and builds nothing when World has no terrain or the segment array already
        /// exists. The four steps depend on their order: edge linking reads the Neighbor fields set
        /// by the second step and the terrain nodes made by the third.
        /// </summary>
        public bool StartGeneration()
        {
            if (World.Terrain == null)
            {
                Logger.Error($"Attempting start navigation graph generation before assigning a valid TerrainGrid.");
                return false;
            }

            if (GraphSegments != null)
            {
                Logger.Warning($"Attempting to perform generation on an already generated graph.");
                return false;
            }

            Logger.Info($"Generating navigation graph ...");
            var stopwatch = Stopwatch.StartNew();

            InstantiateSegmentArray();
            LinkSegmentNeighbors();
            GenerateSegmentTerrainNodes();
            LinkAllSegmentEdgeTerrainNodesToNeighbors();

            stopwatch.Stop();
            Logger.Info($"... Completed navigation graph generation in {stopwatch.ElapsedMilliseconds} ms.");

            Ready = true;
            return true;
        }

        /// <summary>
        /// Every cell gets a segment, loaded or not, so later neighbor links and index lookups find
        /// an object in each cell.
        /// </summary>
        private void InstantiateSegmentArray()
        {
            Logger.Info("\t ... Instantiating navigation segments.");

            GraphSegments = new WorldGraphSegment[World.TerrainsPerDimensions, World.TerrainsPerDimensions];
            for (var z = 0; z < World.TerrainsPerDimensions; z++)
            {
                for (var x = 0; x < World.TerrainsPerDimensions; x++)
                {
                    GraphSegments[x, z] = new WorldGraphSegment(x, z, World.Terrain.TerrainSegmentDimensions, GridStepSize);
                }
            }
        }
        private void LinkSegmentNeighbors()
        {
            Logger.Info("\t ... Linking navigation segments.");

            for (var z = 0; z < World.TerrainsPerDimensions; z++)
            {
                for (var x = 0; x < World.TerrainsPerDimensions; x++)
                {
                    LinkSegmentToNeighbors(x, z);
                }
            }
        }
        /// <summary>
        /// Border segments leave the missing side unset; for example, with 4 segments per side,
        /// segment (0, 3) gets only Right and Bottom.
        /// </summary>
        private void LinkSegmentToNeighbors(int segmentIndexX, int segmentIndexZ)
        {
            if (segmentIndexX > 0)
            {
                GraphSegments[segmentIndexX, segmentIndexZ].NeighborLeft = GraphSegments[segmentIndexX - 1, segmentIndexZ];
            }

            if (segmentIndexX < World.TerrainsPerDimensions - 1)
            {
                GraphSegments[segmentIndexX, segmentIndexZ].NeighborRight = GraphSegments[segmentIndexX + 1, segmentIndexZ];
            }

            if (segmentIndexZ > 0)
            {
                GraphSegments[segmentIndexX, segmentIndexZ].NeighborBottom = GraphSegments[segmentIndexX, segmentIndexZ - 1];
            }

            if (segmentIndexZ < World.TerrainsPerDimensions - 1)
            {
                GraphSegments[segmentIndexX, segmentIndexZ].NeighborTop = GraphSegments[segmentIndexX, segmentIndexZ + 1];
            }
        }
        /// <summary>
        /// Only segments that the near tracker reports in memory and whose terrain resolves to a
        /// TerrainSegment get nodes here. The rest stay empty until an ActivateSegment update
        /// reaches HandleActivateSegment.
        /// </summary>
        private void GenerateSegmentTerrainNodes()
        {
            Logger.Info("\t ... Generating static navigation nodes.");

            var generated = 0;
            for (var z = 0; z < World.TerrainsPerDimensions; z++)
            {
                for (var x = 0; x < World.TerrainsPerDimensions; x++)
                {
                    if (!World.SegmentTracker.Near.IsSegmentInMemory(x, z))
                    {
                        continue;
                    }

                    var terrain = World.Terrain.GetTerrainByIndex(x, z, true) as TerrainSegment;
                    if (terrain == null)
                    {
                        continue;
                    }

                    var job = new WorldGraphGenerationJob()
                    {
                        Segment = GraphSegments[x, z],
                        Terrain = terrain
                    };
                    // The job runs synchronously on the calling thread, with no cancellation.
                    job.Execute(CancellationToken.None);

                    // OnActivate is called only after the job has filled the segment.
                    GraphSegments[x, z].OnActivate();

                    generated++;
                }
            }

            Logger.Info($"\t\t ... Generated static nodes for {generated} segments.");
        }
        /// <summary>
        /// Links are one-way here because every active segment runs this pass in all four
        /// directions. For example, A's Right pass adds A to B, and B's Left pass adds B to A.
        /// </summary>
        private void LinkAllSegmentEdgeTerrainNodesToNeighbors()
        {
            Logger.Info("\t ... Linking intra-segment static navigation nodes.");

            for (var z = 0; z < World.TerrainsPerDimensions; z++)
            {
                for (var x = 0; x < World.TerrainsPerDimensions; x++)
                {
                    var segment = GraphSegments[x, z];
                    if (!segment.Active)
                    {
                        continue;
                    }

                    TryLinkSegmentEdgeTerrainNodesToNeighbor(segment, segment.NeighborLeft, NavigationNodeDirection.Left, false);
                    TryLinkSegmentEdgeTerrainNodesToNeighbor(segment, segment.NeighborRight, NavigationNodeDirection.Right, false);
                    TryLinkSegmentEdgeTerrainNodesToNeighbor(segment, segment.NeighborTop, NavigationNodeDirection.Upper, false);
                    TryLinkSegmentEdgeTerrainNodesToNeighbor(segment, segment.NeighborBottom, NavigationNodeDirection.Lower, false);
                }
            }
        }
        /// <summary>
        /// Returns early when the neighbor is missing or inactive, or when the segment's first edge
        /// node already reports a connection to the neighbor, so a border is not linked twice. With
        /// bidirectional set, each reverse link is added in the same call with the same cost.
        /// </summary>
        private void TryLinkSegmentEdgeTerrainNodesToNeighbor(WorldGraphSegment segment,
                                                              WorldGraphSegment neighbor,
                                                              NavigationNodeDirection connectionDirection,
                                                              bool bidirectional)
        {
            if (neighbor == null || !neighbor.Active)
            {
                return;
            }

            var (segX, segZ, neighX, neighZ, incX, incZ) = GetSegmentLinkingParameters(segment, connectionDirection);

            if (segment.TerrainNodes[segX, segZ].IsConnectedTo(neighbor))
            {
                return;
            }

            // TerrainNodes are StepSize apart already, so the edge is walked one node at a time.
            for (var i = 0; i < segment.TerrainNodes.GetLength(0); i++)
            {
                var incrX = i * incX;
                var incrZ = i * incZ;

                var segmentNode = segment.TerrainNodes[segX + incrX, segZ + incrZ];
                var neighborNode = neighbor.TerrainNodes[neighX + incrX, neighZ + incrZ];

                // The cost is the library's integer cost magnitude of the offset between the two
                // node positions.
                var cost = (uint)(segmentNode.position - neighborNode.position).costMagnitude;
                segmentNode.AddConnection(neighborNode, cost);

                if (bidirectional)
                {
                    neighborNode.AddConnection(segmentNode, cost);
                }
            }
        }
        /// <summary>
        /// Returns the start index in the segment (x, z), the start index in the neighbor (x, z)
        /// and the step (x, z). For example, with 4 nodes per side (max 3) and Upper, segment row z
        /// = 3, walked from x = 0 to 3, faces neighbor row z = 0.
        /// </summary>
        private (int, int, int, int, int, int) GetSegmentLinkingParameters(WorldGraphSegment segment, NavigationNodeDirection direction)
        {
            var max = segment.TerrainNodes.GetLength(0) - 1;
            switch (direction)
            {
                case NavigationNodeDirection.Left:
                {
                    return (0, 0, max, 0, 0, 1);
                }
                case NavigationNodeDirection.Right:
                {
                    return (max, 0, 0, 0, 0, 1);
                }
                case NavigationNodeDirection.Upper:
                {
                    return (0, max, 0, 0, 1, 0);
                }
                case NavigationNodeDirection.Lower:
                {
                    return (0, 0, 0, max, 1, 0);
                }
                default:
                    throw new Exception("Invalid NavigationNodeDirection specified.");
            }
        }

        #endregion

        #region Update

        public IGraphUpdatePromise ScheduleGraphUpdates(List<GraphUpdateObject> graphUpdates)
        {
            return null;
        }
        public void UpdateAreaInit(GraphUpdateObject graphUpdate) { }
        /// <summary>
        /// Updates that are not WorldGraphUpdateObject are ignored; unknown action types are only
        /// logged.
        /// </summary>
        public void UpdateArea(GraphUpdateObject graphUpdate)
        {
            var update = graphUpdate as WorldGraphUpdateObject;
            if (update == null)
            {
                return;
            }

            switch (update.ActionType)
            {
                case WorldGraphUpdateObject.UpdateAction.UpdateWalkability:
                    HandleUpdateWalkability(update);
                    break;
                case WorldGraphUpdateObject.UpdateAction.ActivateSegment:
                    HandleActivateSegment(update);
                    break;
                case WorldGraphUpdateObject.UpdateAction.DeactivateSegment:
                    HandleDeactivateSegment(update);
                    break;
                default:
                    Logger.Error($"Unsupported WorldGraph update action {update.ActionType}.");
                    break;
            }
        }
        public void UpdateAreaPost(GraphUpdateObject graphUpdate) { }

        /// <summary>
        /// Every update is run on the Unity main thread.
        /// </summary>
        public GraphUpdateThreading CanUpdateAsync(GraphUpdateObject graphUpdate)
        {
            return GraphUpdateThreading.UnityThread;
        }

        /// <summary>
        /// Does nothing for an already active segment or when its terrain does not resolve to a
        /// TerrainSegment. Links are bidirectional here because active neighbors finished their own
        /// linking pass at generation, and nothing else adds their reverse edges. OnActivate is
        /// called last, once nodes and border links exist.
        /// </summary>
        private void HandleActivateSegment(WorldGraphUpdateObject update)
        {
            var segment = update.GetSegment(this);
            if (segment == null)
            {
                Logger.Warning($"Attemping to activate navigation WorldGraph segment at invalid position {update.bounds.center}.");
                return;
            }

            if (segment.Active)
            {
                return;
            }

            var terrain = World.Terrain.GetTerrainByIndex(segment.IndexX, segment.IndexZ, true) as TerrainSegment;
            if (terrain == null)
            {
                return;
            }

            var job = new WorldGraphGenerationJob()
            {
                Segment = segment,
                Terrain = terrain
            };
            job.Execute(CancellationToken.None);

            TryLinkSegmentEdgeTerrainNodesToNeighbor(segment, segment.NeighborLeft, NavigationNodeDirection.Left, true);
            TryLinkSegmentEdgeTerrainNodesToNeighbor(segment, segment.NeighborRight, NavigationNodeDirection.Right, true);
            TryLinkSegmentEdgeTerrainNodesToNeighbor(segment, segment.NeighborTop, NavigationNodeDirection.Upper, true);
            TryLinkSegmentEdgeTerrainNodesToNeighbor(segment, segment.NeighborBottom, NavigationNodeDirection.Lower, true);

            segment.OnActivate();
        }
        /// <summary>
        /// Only an active segment is passed to OnDeactivate; the call is otherwise ignored.
        /// </summary>
        private void HandleDeactivateSegment(WorldGraphUpdateObject update)
        {
            var segment = update.GetSegment(this);
            if (segment == null)
            {
                Logger.Warning($"Attemping to deactivate navigation WorldGraph segment at invalid position {update.bounds.center}.");
                return;
            }

            if (!segment.Active)
            {
                return;
            }

            segment.OnDeactivate();
        }

        /// <summary>
        /// Collects, from active segments overlapping the bounds, the nodes their GetNodes returns
        /// for those bounds. It then refreshes each node's walkability and, after that, its
        /// connections, both with CollisionMask.
        /// </summary>
        private void HandleUpdateWalkability(WorldGraphUpdateObject update)
        {
            var segments = GetSegments(update.bounds, true);
            if (segments.Count == 0)
            {
                return;
            }

            var nodes = new List<WorldGraphNode>();
            foreach (var segment in segments)
            {
                nodes.AddRange(segment.GetNodes(update.bounds, true, true, 0f));
            }

            if (nodes.Count == 0)
            {
                return;
            }

            foreach (var node in nodes)
            {
                node.UpdateWalkability(CollisionMask);
                node.UpdateConnections(CollisionMask);
            }
        }

        #endregion

        #region Queries

        /// <summary>
        /// Searches the position's own segment (A), its side neighbor in x (B), the diagonal (C)
        /// and its side neighbor in z (D), as ordered by GetSegmentAndNeighbors. A missing segment
        /// counts as distance float.MaxValue. Ties go to the earlier candidate, A before B before C
        /// before D.
        /// </summary>
        public override NNInfo GetNearest(Vector3 position, NNConstraint constraint, float maxDistanceSqr)
        {
            var segments = GetSegmentAndNeighbors(position);

            var segmentA = segments[0];
            var (closestNodeA, closestPositionA, closestDistanceA) =
                segmentA == null
                    ?
                    (null, Vector3.zero, float.MaxValue)
                    :
                    segmentA.FindNearestNode(position, maxDistanceSqr);

            var segmentB = segments[1];
            var (closestNodeB, closestPositionB, closestDistanceB) =
                segmentB == null
                    ?
                    (null, Vector3.zero, float.MaxValue)
                    :
                    segmentB.FindNearestNode(position, maxDistanceSqr);

            var segmentC = segments[2];
            var (closestNodeC, closestPositionC, closestDistanceC) =
                segmentC == null
                    ?
                    (null, Vector3.zero, float.MaxValue)
                    :
                    segmentC.FindNearestNode(position, maxDistanceSqr);

            var segmentD = segments[3];
            var (closestNodeD, closestPositionD, closestDistanceD) =
                segmentD == null
                    ?
                    (null, Vector3.zero, float.MaxValue)
                    :
                    segmentD.FindNearestNode(position, maxDistanceSqr);

            if (closestDistanceA <= closestDistanceB && closestDistanceA <= closestDistanceC && closestDistanceA <= closestDistanceD)
            {
                return new(closestNodeA, closestPositionA, closestDistanceA);
            }

            if (closestDistanceB <= closestDistanceC && closestDistanceB <= closestDistanceD)
            {
                return new(closestNodeB, closestPositionB, closestDistanceB);
            }

            if (closestDistanceC <= closestDistanceD)
            {
                return new(closestNodeC, closestPositionC, closestDistanceC);
            }

            return closestDistanceD < float.MaxValue ? new(closestNodeD, closestPositionD, closestDistanceD) : new();
        }

        /// <summary>
        /// Clamps to the world, truncates, then integer-divides. With TerrainSegmentDimensions 256,
        /// x = 700 gives column 2 and x = -5 clamps to column 0. The Min keeps the index inside the
        /// array when the world is wider than the segment count times the segment size.
        /// </summary>
        public WorldGraphSegment GetSegment(Vector3 position)
        {
            var x = (int)Mathf.Clamp(position.x, 0, World.WorldDimensions - 1);
            var z = (int)Mathf.Clamp(position.z, 0, World.WorldDimensions - 1);

            var segmentX = Mathf.Min(x / World.Terrain.TerrainSegmentDimensions, World.TerrainsPerDimensions - 1);
            var segmentZ = Mathf.Min(z / World.Terrain.TerrainSegmentDimensions, World.TerrainsPerDimensions - 1);

            return GraphSegments[segmentX, segmentZ];
        }

        /// <summary>
        /// Unlike the position overload, this returns null for out-of-range indices instead of
        /// clamping.
        /// </summary>
        public WorldGraphSegment GetSegment(int indexX, int indexZ)
        {
            if (indexX < 0 || indexZ < 0 || indexX >= World.TerrainsPerDimensions || indexZ >= World.TerrainsPerDimensions)
            {
                return null;
            }

            return GraphSegments[indexX, indexZ];
        }

        /// <summary>
        /// Finds the segment as GetSegment does, then picks its quadrant by comparing local
        /// coordinates with half the segment Dimensions. It returns the segment, then the side
        /// neighbor in x, the diagonal and the side neighbor in z toward that quadrant; entries off
        /// the grid are null. For example, with Dimensions 256 and local (10, 200), half is 128, so
        /// it returns (x-1, z), (x-1, z+1) and (x, z+1).
        /// </summary>
        public WorldGraphSegment[] GetSegmentAndNeighbors(Vector3 position)
        {
            var x = (int)Mathf.Clamp(position.x, 0, World.WorldDimensions - 1);
            var z = (int)Mathf.Clamp(position.z, 0, World.WorldDimensions - 1);

            var segmentX = Mathf.Min(x / World.Terrain.TerrainSegmentDimensions, World.TerrainsPerDimensions - 1);
            var segmentZ = Mathf.Min(z / World.Terrain.TerrainSegmentDimensions, World.TerrainsPerDimensions - 1);

            var segment = TryGetSegment(segmentX, segmentZ);

            var half = segment.Dimensions / 2;
            var (localX, localZ) = segment.TransformWorldToLocal(position);

            if (localX < half)
            {
                if (localZ < half)
                {
                    return new[]
                    {
                        segment,
                        TryGetSegment(segmentX - 1, segmentZ),
                        TryGetSegment(segmentX - 1, segmentZ - 1),
                        TryGetSegment(segmentX, segmentZ - 1)
                    };
                }

                return new[]
                {
                    segment,
                    TryGetSegment(segmentX - 1, segmentZ),
                    TryGetSegment(segmentX - 1, segmentZ + 1),
                    TryGetSegment(segmentX, segmentZ + 1)
                };
            }

            if (localZ < half)
            {
                return new[]
                {
                    segment,
                    TryGetSegment(segmentX + 1, segmentZ),
                    TryGetSegment(segmentX + 1, segmentZ - 1),
                    TryGetSegment(segmentX, segmentZ - 1)
                };
            }

            return new[]
            {
                segment,
                TryGetSegment(segmentX + 1, segmentZ),
                TryGetSegment(segmentX + 1, segmentZ + 1),
                TryGetSegment(segmentX, segmentZ + 1)
            };
        }

        /// <summary>
        /// Bounds are checked against the array itself rather than World.
        /// </summary>
        private WorldGraphSegment TryGetSegment(int indexX, int indexZ)
        {
            if (indexX < 0 || indexX >= GraphSegments.GetLength(0) || indexZ < 0 || indexZ >= GraphSegments.GetLength(1))
            {
                return null;
            }

            return GraphSegments[indexX, indexZ];
        }

        /// <summary>
        /// Scans the whole grid in z-then-x order. Passing false for activeOnly keeps inactive
        /// segments, which WorldGraphBlocker needs.
        /// </summary>
        public List<WorldGraphSegment> GetSegments(Bounds bounds, bool activeOnly = true)
        {
            var result = new List<WorldGraphSegment>();

            for (var z = 0; z < World.TerrainsPerDimensions; z++)
            {
                for (var x = 0; x < World.TerrainsPerDimensions; x++)
                {
                    var segment = TryGetSegment(x, z);
                    if (segment == null || (!segment.Active && activeOnly) || !segment.Overlaps(bounds))
                    {
                        continue;
                    }

                    result.Add(segment);
                }
            }

            return result;
        }

        #endregion

        #region Requests

        /// <summary>
        /// Queued as a pathfinder work item. The segment is resolved from the clamped position only
        /// when the item runs.
        /// </summary>
        public void AddNode(Guid guid,
                            Vector3 position,
                            WorldGraphNodeRequest request)
        {
            AstarPath.active.AddWorkItem(context =>
                                         {
                                             var segment = GetSegment(position);
                                             segment?.AddDynamicNode(guid, position, request, CollisionMask);
                                         });
        }
        /// <summary>
        /// Runs immediately rather than as a work item, and stops at the first segment that reports
        /// a removal.
        /// </summary>
        public void RemoveNode(Guid guid)
        {
            for (var z = 0; z < World.TerrainsPerDimensions;z++)
            {
                for (var x = 0; x < World.TerrainsPerDimensions; x++)
                {
                    if (GraphSegments[x, z].TryRemoveDynamicNode(guid))
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Both nodes are looked up when the work item runs; if either GUID is not found, nothing
        /// changes. Each direction is added only if absent, so repeated calls add no duplicates,
        /// and both directions share one cost. UpdateConnectionTo then runs for nodeA to nodeB with
        /// CollisionMask.
        /// </summary>
        public void ConnectNodes(Guid guidA, Guid guidB)
        {
            AstarPath.active.AddWorkItem(context =>
                                         {
                                             var nodeA = GetNode(guidA);
                                             if (nodeA == null)
                                             {
                                                 return;
                                             }

                                             var nodeB = GetNode(guidB);
                                             if (nodeB == null)
                                             {
                                                 return;
                                             }

                                             var cost = (uint)(nodeA.position - nodeB.position).costMagnitude;
                                             if (!nodeA.IsConnectedTo(nodeB))
                                             {
                                                 nodeA.AddConnection(nodeB, cost);
                                             }

                                             if (!nodeB.IsConnectedTo(nodeA))
                                             {
                                                 nodeB.AddConnection(nodeA, cost);
                                             }

                                             nodeA.UpdateConnectionTo(nodeB, CollisionMask);
                                         });
        }

        /// <summary>
        /// An empty GUID returns null before any search; otherwise the dynamic nodes of each
        /// segment are searched and the first match is returned.
        /// </summary>
        public WorldGraphNode GetNode(Guid guid)
        {
            if (guid == Guid.Empty)
            {
                return null;
            }

            var segments = GraphSegments;
            var maxX = segments.GetUpperBound(0);
            var maxY = segments.GetUpperBound(1);

            for (var x = segments.GetLowerBound(0); x <= maxX; x++)
            {
                for (var y = segments.GetLowerBound(1); y <= maxY; y++)
                {
                    var node = segments[x, y].TryGetDynamicNode(guid);
                    if (node != null)
                    {
                        return node;
                    }
                }
            }

            return null;
        }

        #endregion

        #region Visualization

        public override void OnDrawGizmos(DrawingData gizmos, bool drawNodes, RedrawScope redrawScope)
        {
            if (!DebugOptions.DrawGraph)
            {
                return;
            }

            using (var helper = GraphGizmoHelper.GetGizmoHelper(gizmos, active, default, redrawScope))
            {
                DrawSegmentNodes(gizmos, helper);
                DrawSegmentOutlines(gizmos, helper);
            }
        }
        /// <summary>
        /// Outlines are drawn for every segment, whether active or not.
        /// </summary>
        private void DrawSegmentOutlines(DrawingData gizmos, GraphGizmoHelper gizmoHelper)
        {
            for (var y = 0; y < GraphSegments.GetLength(1); y++)
            {
                for (var x = 0; x < GraphSegments.GetLength(0); x++)
                {
                    GraphSegments[x, y].DrawOutline(gizmoHelper, Color.white, Color.black);
                }
            }
        }
        /// <summary>
        /// Nodes are drawn only for active segments among the primary camera's segment and its
        /// three nearest neighbors, passing the camera position and 50f, so the cost of drawing
        /// does not grow with world size.
        /// </summary>
        private void DrawSegmentNodes(DrawingData gizmos, GraphGizmoHelper gizmoHelper)
        {
            var focusedCamera = CameraUtils.GetPrimaryCamera();
            var focusedPosition = focusedCamera.transform.position;

            var segments = GetSegmentAndNeighbors(focusedPosition);
            foreach (var segment in segments)
            {
                if (segment == null || !segment.Active)
                {
                    continue;
                }

                segment.DrawNodesAround(gizmoHelper,
                                        focusedPosition,
                                        50f,
                                        Color.blue,
                                        Color.red,
                                        Color.yellow
                                       );
            }
        }

        #endregion
    }
}
