/*
 * Picks a random reachable point around the entity and stores it as AIContext.TargetPosition. It
 * tries up to MaxAttempts samples and fails if none is accepted, or at once when MaxAttempts is
 * zero.
 */
using BehaviorDesigner.Runtime.Tasks;
using IXNOREN.Utils;
using UnityEngine;

namespace IXNOREN.AI.Tasks.Conditionals
{
    [TaskCategory("Targets")]
    public sealed class RandomTargetPosition : IXNORENConditional
    {
        public float MinSelectionRadius = 10f;
        public float MaxSelectionRadius = 50f;
        public int MaxAttempts = 10;

        protected override TaskStatus Update()
        {
            var selectionRange = MaxSelectionRadius - MinSelectionRadius;
            
            for (var i = 0; i < MaxAttempts; ++i)
            {
                // Each axis offset is a signed random value scaled by MinSelectionRadius plus the
                // range, which equals MaxSelectionRadius (10 + 40 = 50 by default). The two axes
                // are sampled independently.
                var x = transform.position.x + Systems.Random.NextFloatSigned() * (MinSelectionRadius + selectionRange);
                var z = transform.position.z + Systems.Random.NextFloatSigned() * (MinSelectionRadius + selectionRange);

                if (IsValidXZ(x, z))
                {
                    // The terrain supplies the height for the chosen x and z.
                    var position = Systems.World.Terrain.GetWorldPosition(x, z);
                    AIContext.TargetPosition = position;
                    return TaskStatus.Success;
                }
            }
            return TaskStatus.Failure;
        }

        private bool IsValidXZ(float x, float z)
        {
            // Is the position within the character's memory range
            if (!Systems.World.IsPositionInBoundsAndInMemory(x, z, Character.InMemoryRange))
            {
                return false;
            }

            // The region restriction applies only when the validator enables it; the region at the
            // sample must then be allowed.
            if (PositionValidator != null && PositionValidator.RestrictToRegions)
            {
                var regionId = Systems.World.RegionMap.GetRegionAt(x, z).Id;
                if (!PositionValidator.CanBeInRegion(regionId))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
