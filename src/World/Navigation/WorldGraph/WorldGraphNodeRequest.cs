/*
 * Holds limits for linking a node: distance ranges, connection caps, the allowed height
 * difference, a cardinal-direction preference and a forward/right frame.
 */
using UnityEngine;

namespace IXNOREN.World.Navigation.WorldGraph
{
    public sealed class WorldGraphNodeRequest
    {
        public float MaxDistanceToTerrainNode = 2f;
        public float MaxDistanceToDynamicNode = 2f;
        public float MinDistanceToTerrainNode;
        public float MinDistanceToDynamicNode;
        public int MaxConnections = 16;
        public int MaxTerrainConnections = 8;
        public int MaxDynamicConnections = 8;
        /// <summary>
        /// CanConnectTo reads this limit inclusively.
        /// </summary>
        public float MaxYVariance = 1.0f;
        public bool FavorCardinalDirections = true;
        public Vector3 Forward;
        public Vector3 Right;
    }
}
