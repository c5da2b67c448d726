/*
 * A RiverTree names a mouth node, and RiverNodes link to neighbours by index into RiverNodes and
 * to tree parents and children by reference. The RiverTree constructor sets the mouth's Depth to 0
 * and its River to the tree, so RiverNodes must already be filled.
 */
using System.Collections.Generic;

namespace IXNOREN.World
{
    public sealed class RiverTree
    {
        public RiverNetwork Network;
        public int Length;
        public int MouthIndex;
        public RiverNode Tree;
        
        public RiverTree(RiverNetwork network, int mouthIndex)
        {
            Network = network;
            MouthIndex = mouthIndex;
            Tree = network.RiverNodes[mouthIndex];
            Tree.River = this;
            Network.RiverNodes[mouthIndex].Depth = 0;
            Network.RiverNodes[mouthIndex].River = this;
        }
    }
    public sealed class RiverNode
    {
        public float X;
        public float Z;
        public float Height01;
        public float Water;
        public bool IsOcean;

        public RiverTree River;
        public List<int> Edges { get; private set; } = new (4);
        public List<RiverNode> Children = new (4);
        public RiverNode Parent;

        public int Depth = -1;
    }
}
