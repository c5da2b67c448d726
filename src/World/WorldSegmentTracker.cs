/*
 * Groups three segment trackers over the same grid. They differ only in how far from the player
 * segments stay in memory: 128, 256 and 1024 world units. With 64-unit segments that is 3, 5 and
 * 17 segments.
 */
using UnityEngine;

namespace IXNOREN.World
{
    public sealed class WorldSegmentTracker
    {
        public WorldSegmentSubTracker Near { get; }
        public WorldSegmentSubTracker Medium { get; }
        public WorldSegmentSubTracker Far { get; }

        public WorldSegmentTracker(Arda parent, int segmentsPerDimension, int segmentDimension)
        {
            Near = new WorldSegmentSubTracker(WorldSegmentDistance.Near, parent, segmentsPerDimension, segmentDimension, 128);
            Medium = new WorldSegmentSubTracker(WorldSegmentDistance.Medium, parent, segmentsPerDimension, segmentDimension, 256);
            Far = new WorldSegmentSubTracker(WorldSegmentDistance.Far, parent, segmentsPerDimension, segmentDimension, 1024);
        }

        public WorldSegmentSubTracker Get(WorldSegmentDistance distance)
        {
            switch (distance)
            {
                case WorldSegmentDistance.Far:
                    return Far;

                case WorldSegmentDistance.Medium:
                    return Medium;

                // Any unlisted distance value falls back to the Near tracker.
                default:
                case WorldSegmentDistance.Near:
                    return Near;
            }
        }

        public void OnUpdate()
        {
            // Each tier updates and raises its own entered-segment event, Near first.
            Near.OnUpdate();
            Medium.OnUpdate();
            Far.OnUpdate();
        }
    }
}
