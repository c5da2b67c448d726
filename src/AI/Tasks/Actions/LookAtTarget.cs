/*
 * Behavior tree action that turns the entity on the horizontal plane until it faces the target. It
 * fails when no target position is known or the target is farther than MaxRange. Each update
 * compares the flattened facing direction with the direction to the target using a dot product.
 * Within tolerance it succeeds, or keeps running when TrackTarget is set. Otherwise it asks the
 * controller to turn at DegreesPerSecond.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using TaskStatus = BehaviorDesigner.Runtime.Tasks.TaskStatus;
using IXNOREN.Utils;

namespace IXNOREN.AI.Tasks.Actions
{
    [TaskCategory("Movement")]
    [TaskDescription("Looks at the current target.")]
    public sealed class LookAtTarget : IXNORENAction
    {
        public float DegreesPerSecond = 180f;
        
        public float DotThreshold = 0.05f;
        
        public float MaxRange = 50f;
        
        public bool TrackTarget;
        
        public override TaskStatus OnUpdate()
        {
            // Make sure we have the target position
            if (!GetTargetPosition(out Vector3 position))
            {
                return TaskStatus.Failure;
            }
        
            // exit if beyond max
            if (Vector3.Distance(BaseEntity.transform.position, position) > MaxRange)
            {
                return TaskStatus.Failure;
            }

            // see if we're done
            Vector3 d = position - BaseEntity.transform.position;
            // With the default 0.05, the dot product must reach 0.95, which is about 18 degrees
            // either side of straight ahead.
            float threshold = 1f - DotThreshold;

            Vector3 directionToTarget = d.xnz().normalized;
            // Forward is flattened but not renormalized, so a tilted entity gives a shorter vector
            // and a smaller dot product.
            Vector3 myLookDir = BaseEntity.transform.forward.xnz();

            if (Vector3.Dot(directionToTarget, myLookDir) >= threshold)
            {
                if (!TrackTarget)
                {
                    return TaskStatus.Success;
                }
                
                return TaskStatus.Running;
            }

            Controller.TurnTowards(position, DegreesPerSecond);

            return TaskStatus.Running;
        }

        #region Utilities Methods
        
        private bool GetTargetPosition(out Vector3 position)
        {
            position = Vector3.zero;
            
            // Maintain legacy behaviors, yet new transitioning to only relying on context target position
            if (AIContext.TargetPosition != null)
            {
                position = AIContext.TargetPosition.Value;
                return true;
            }
            
            if (AIContext.TargetObject != null)
            {
                position = AIContext.TargetObject.transform.position;
                return true;
            }

            return false;
        }
        
        #endregion
    }
}
