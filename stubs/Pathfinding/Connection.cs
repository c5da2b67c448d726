// Stand-in for the A* Pathfinding Project's Connection: a link from a node to another node, with its cost
// and whether movement is allowed out along it and in along it.
namespace Pathfinding
{
    /// <summary>
    /// One connection of a node.
    /// </summary>
    public struct Connection
    {
        private const byte OutgoingConnection = 1 << 0;
        private const byte IncomingConnection = 1 << 1;

        /// <summary>
        /// The node this connection goes to.
        /// </summary>
        public GraphNode node;

        /// <summary>
        /// The cost of moving along it; 1000 is about one world unit.
        /// </summary>
        public uint cost;

        /// <summary>
        /// Packed flags, from PackShapeEdgeInfo.
        /// </summary>
        public byte shapeEdgeInfo;

        /// <summary>
        /// Whether movement from this node to the other is allowed.
        /// </summary>
        public bool isOutgoing => (shapeEdgeInfo & OutgoingConnection) != 0;

        /// <summary>
        /// Whether movement from the other node to this one is allowed.
        /// </summary>
        public bool isIncoming => (shapeEdgeInfo & IncomingConnection) != 0;

        public static byte PackShapeEdgeInfo(bool isOutgoing, bool isIncoming)
        {
            return (byte)((isOutgoing ? OutgoingConnection : 0) | (isIncoming ? IncomingConnection : 0));
        }
    }
}
