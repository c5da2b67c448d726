/*
 * Extends the pathfinding library's GraphUpdateObject with an action kind and an optional explicit
 * segment index, and resolves which world graph segment an update targets.
 */
using Pathfinding;
using UnityEngine;

namespace IXNOREN.World.Navigation.WorldGraph
{
    public sealed class WorldGraphUpdateObject : GraphUpdateObject
    {
        public enum UpdateAction
        {
            UpdateWalkability,
            ActivateSegment,
            DeactivateSegment
        }

        // Redundant seg in bounds, but makes it semantically clear
        public WorldGraphUpdateObject.UpdateAction ActionType;
        /// <summary>
        /// Nullable; when it has no value, the target segment comes from the update bounds instead.
        /// </summary>
        public (int indexX, int indexZ)?           SegmentIndex;

        public WorldGraphUpdateObject(Bounds bounds) : base(bounds)
        {
        }

        public WorldGraphUpdateObject()
        {
        }

        /// <summary>
        /// Uses SegmentIndex when it has a value, and otherwise looks the segment up by the centre
        /// of the inherited update bounds.
        /// </summary>
        public WorldGraphSegment GetSegment(WorldGraph graph)
        {
            if (SegmentIndex != null)
                return graph.GetSegment(SegmentIndex.Value.indexX, SegmentIndex.Value.indexZ);

            return graph.GetSegment(bounds.center);
        }
    }
}
