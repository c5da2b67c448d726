/*
 * Builds one segment's grid of terrain nodes and links each node to its grid neighbours in both
 * directions. GenerateNodes runs first: it places each node at its grid point, sets its height
 * from the terrain sample and sizes its connection array to its neighbour count. ConnectNodes then
 * fills those slots through Connect. Execute must set DimensionsMinusOne before either step,
 * because both read it, and it checks the z bounds against the same value, so the grid is treated
 * as square.
 */
using System;
using Pathfinding;
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.World.Navigation.WorldGraph
{
    public sealed class WorldGraphGenerationJob : JobBase
    {
        public WorldGraphSegment Segment;
        public TerrainSegment Terrain;
        
        /// <summary>
        /// Index of the last column, set at the start of Execute. A 4x4 grid gives 3.
        /// </summary>
        private int DimensionsMinusOne;
        
        public override void Execute(System.Threading.CancellationToken cancellationToken)
        {
            DimensionsMinusOne = Segment.TerrainNodes.GetLength(0) - 1;

            try
            {
                // The order matters: ConnectNodes writes into connection arrays that only exist
                // once GenerateNodes has run.
                GenerateNodes();
                ConnectNodes();
            }
            catch (Exception e)
            {
                // The exception is logged and then rethrown, so the caller still sees the job
                // fail.
                Logger.Catch(e);
                throw;
            }
        }

        private void GenerateNodes()
        {
            for (int z = 0; z < Segment.TerrainNodes.GetLength(1); z++)
            {
                for (int x = 0; x < Segment.TerrainNodes.GetLength(0); x++)
                {
                    // Example: x = 3, StepSize = 2 and WorldOffsetX = 100 give 106.
                    var worldPositionX = x * Segment.StepSize + Segment.WorldOffsetX;
                    var worldPositionZ = z * Segment.StepSize + Segment.WorldOffsetZ;
                    // The 0.25 lift keeps the node slightly above the sampled surface.
                    var height = Terrain.GetHeightWS(worldPositionX, worldPositionZ) + 0.25f;
                    
                    Vector3 worldPosition = new Vector3(
                        worldPositionX,
                        height,
                        worldPositionZ
                    );
                    
                    // Every slot in the connection array starts empty, and Connect fills the first
                    // empty slot it finds.
                    Segment.TerrainNodes[x, z] = new WorldGraphNode(AstarPath.active, Segment, WorldGraphNode.WorldGraphNodeType.Terrain)
                    {
                        position = (Int3)worldPosition,
                        connections = new Connection[GetNumberOfLocalConnections(x, z)],
                        Walkable = true
                    };
                }
            }
        }

        /// <summary>
        /// Example on a 4x4 grid (DimensionsMinusOne = 3): (0,0) gives 2, (0,1) gives 3 and (1,2)
        /// gives 4. These counts match exactly the links ConnectNodes makes, so no slot is left
        /// over.
        /// </summary>
        private int GetNumberOfLocalConnections(int x, int z)
        {
            // Terrain nodes will have between 2 and 4 connections:
            // - Corner nodes will have 2 connections.
            // - Edge nodes will have 3 connections.
            // - Center nodes will have 4 connections.
            
            // Corners
            if (x == 0 && z == 0 ||
                x == DimensionsMinusOne && z == 0 ||
                x == DimensionsMinusOne && z == DimensionsMinusOne || 
                x == 0 && z == DimensionsMinusOne)
                return 2;

            // Edges
            if (x == 0 ||
                x == DimensionsMinusOne ||
                z == 0 ||
                z == DimensionsMinusOne)
                return 3;
            
            // Center
            return 4;
        }

        private void ConnectNodes()
        {
            for (int z = 0; z < Segment.TerrainNodes.GetLength(1); z++)
            {
                for (int x = 0; x < Segment.TerrainNodes.GetLength(0); x++)
                {
                    // Only the +x and +z neighbours are linked from each node, so each pair is
                    // visited once. An n-by-n grid gets 2n(n-1) two-way links, for example 24 for
                    // 4x4.
                    if (x < DimensionsMinusOne)
                    {
                        Connect(Segment.TerrainNodes[x, z] , Segment.TerrainNodes[x + 1, z]);
                    }

                    if (z < DimensionsMinusOne)
                    {
                        Connect(Segment.TerrainNodes[x, z] , Segment.TerrainNodes[x, z + 1]);
                    }
                }
            }
        }

        private void Connect(PointNode a, PointNode b)
        {
            // The cost is the position difference's costMagnitude, truncated to uint, and both
            // directions share it.
            var cost = (uint)((b.position - a.position).costMagnitude);
            
            for (var i = 0; i < a.connections.Length; i++)
            {
                var connection = a.connections[i];

                // When no empty slot is left, nothing is written for that side.
                if (connection.node == null)
                {
                    // The fields are written through the array element because the local copy of
                    // the Connection struct would not change the stored entry.
                    a.connections[i].node = b;
                    a.connections[i].cost = cost;
                    // Both the outgoing and the incoming flag are set, so the link starts open in
                    // both directions.
                    a.connections[i].shapeEdgeInfo = Pathfinding.Connection.PackShapeEdgeInfo(true, true);
                    break;
                }
            }
            
            for (var i = 0; i < b.connections.Length; i++)
            {
                var connection = b.connections[i];

                if (connection.node == null)
                {
                    b.connections[i].node = a;
                    b.connections[i].cost = cost;
                    b.connections[i].shapeEdgeInfo = Pathfinding.Connection.PackShapeEdgeInfo(true, true);
                    return;
                }
            }
        }
    }
}
