/*
 * Holds world-level events for segment entry, applied terraform changes and failed terraforming.
 * Each Trigger method raises its event only when something has subscribed; otherwise it does
 * nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using IXNOREN.World.Terraform;
using IXNOREN.Entities;

namespace IXNOREN.World
{
    public sealed class WorldEvents
    {
        public delegate void OnEnteredWorldSegment(WorldSegmentSubTracker segments, int segmentIndexX, int segmentIndexZ);
        public event OnEnteredWorldSegment EnteredWorldSegmentEvent;
        public void TriggerEnteredWorldSegmentEvent(WorldSegmentSubTracker segments, int segmentIndexX, int segmentIndexZ)
        {
            EnteredWorldSegmentEvent?.Invoke(segments, segmentIndexX, segmentIndexZ);
        }

        /// <summary>
        /// Changes are the per-cell adjustments an operation returns, handed to listeners as the
        /// same list.
        /// </summary>
        public delegate void OnTerraform(TerraformMode mode, List<TerraformAdjustment> changes);
        public event OnTerraform TerraformEvent;
        public void TriggerTerraformEvent(TerraformMode mode, List<TerraformAdjustment> changes)
        {
            TerraformEvent?.Invoke(mode, changes);
        }

        /// <summary>
        /// Listeners receive the mode, three failure flags and the requesting entity as passed in.
        /// </summary>
        public delegate void OnTerraformFailed(TerraformMode mode, bool outOfRange, bool tooSteep, bool isBlocked, Entity source);
        public event OnTerraformFailed TerraformFailedEvent;
        public void TriggerTerraformFailedEvent(TerraformMode mode, bool outOfRange, bool tooSteep, bool isBlocked, Entity source)
        {
            TerraformFailedEvent?.Invoke(mode, outOfRange, tooSteep, isBlocked, source);
        }
    }
}
