/*
 * Tests line of sight from the character to the current target and records the result in
 * AIContext.IsTargetInSight. The target object is preferred over a stored target position. Both
 * ends of the sight line are raised by YOffset, and on success the last sighting is stored back at
 * the target's own height.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.AI.Tasks.Conditionals
{
    [TaskCategory("Targets")]
    public sealed class IsTargetInSight : IXNORENConditional
    {
        public float MaxDistance = 50f;
        public float MaxViewAngle = 45f;
        public float YOffset = 1f;
        public bool RecordLastSighting = true;

        protected override TaskStatus Update()
        {
            // Cleared first so every early exit leaves the flag false.
            AIContext.IsTargetInSight = false;
            
            var targetPosition = GetTargetPosition();
            if (targetPosition == null)
            {
                return TaskStatus.Failure;
            }
            
            var isInSight = LineOfSight.IsInSight(
                Character.transform.forward,
                Character.transform.position.AddY(YOffset),
                targetPosition.Value, 
                MaxDistance, 
                MathUtils.Deg2Rad(MaxViewAngle),
                AIContext.TargetObject
            );

            AIContext.IsTargetInSight = isInSight;
            if (isInSight)
            {
                if (RecordLastSighting)
                {
                    // Removes the offset added in GetTargetPosition: a target at y 2 is checked at
                    // y 3 and recorded at y 2.
                    AIContext.LastTargetPosition = targetPosition.Value.AddY(-YOffset);
                }
                return TaskStatus.Success;
            }
            return TaskStatus.Failure;
        }

        private Vector3? GetTargetPosition()
        {
            if (AIContext.TargetObject != null)
            {
                return AIContext.TargetObject.transform.position.AddY(YOffset);
            }
            if (AIContext.TargetPosition != null)
            {
                return AIContext.TargetPosition.Value.AddY(YOffset);
            }

            return null;
        }
    }
}
