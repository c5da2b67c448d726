using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using TaskStatus = BehaviorDesigner.Runtime.Tasks.TaskStatus;
using IXNOREN.Utils;

namespace IXNOREN.AI.Tasks.Actions
{
    /// <summary>
    /// Walks straight towards AIContext.TargetPosition with no pathfinding. It succeeds within
    /// MinDistance and fails beyond MaxDistance or out of bounds.
    /// </summary>
    [TaskCategory("Movement")]
    public class MoveToPosition : IXNORENAction
    {
        public float MinDistance = 2f;
        
        public float MaxDistance = 15f;

        public bool XZAxisOnly = true;

        public bool RunWhenDistant = true;
        
        public float StartRunningDistance = 3f;
        
        public float StopRunningDistance = 1f;

        /// <summary>
        /// Kept across updates so that the start and stop running thresholds act as hysteresis.
        /// </summary>
        private bool IsRunning;
        
        public override TaskStatus OnUpdate()
        {
            // FollowTarget needs to be an action if has a char controller to manipulate
            if (Controller == null)
            {
                return TaskStatus.Failure;
            }
            
            // Exit early if target position is not set, cannot move towards a target position without a valid target position
            var targetPosition = AIContext.TargetPosition;
            if (targetPosition == null)
            {
                Controller.SetInputDirection(Vector3.zero);
                return TaskStatus.Failure;
            }
            
            // Quit early if target position is out of the playable/world bounds
            if (!Systems.World.IsPositionInBoundsAndInMemory(targetPosition.Value.x, targetPosition.Value.z, Character.InMemoryRange))
            {
                Controller.SetInputDirection(Vector3.zero);
                return TaskStatus.Failure;
            }
            
            // Store a calculated vector from the AI character's position to the target
            var toTarget = targetPosition.Value - gameObject.transform.position;

            // Magnitude is the length of the vector to the target (the distance in world units)
            var distanceToTarget = toTarget.magnitude;
        
            // This is a strict less-than, so standing exactly at MinDistance keeps the task
            // running.
            if (distanceToTarget < MinDistance)
            {
                Controller.SetInputDirection(Vector3.zero);
                return TaskStatus.Success;
            }
            
            // Quit early if target is beyond the specified max distance
            if (distanceToTarget > MaxDistance)
            {
                Controller.SetInputDirection(Vector3.zero);
                return TaskStatus.Failure;
            }

            // For games where movement/rotation AI processing occurs only on the XZ-plane, zero out the Y value
            if (XZAxisOnly)
            {
                toTarget = toTarget.xnz();
            }
            
            Controller.SetLookDirection(toTarget.normalized, Vector3.up);
            // Input is relative to the look direction, so forward means towards the target.
            Controller.SetInputDirection(Vector3.forward);
            Controller.SetIsRunning(ShouldRun(distanceToTarget));
            
            return TaskStatus.Running;
        }
        
        /// <summary>
        /// Running starts above StartRunningDistance and stops at StopRunningDistance or less. Keep
        /// Stop below Start.
        /// </summary>
        private bool ShouldRun(float distance)
        {
            // Only perform increment/decrement the run intensity of the AI if the AI should run (i.e. the AI has AIRun flag set)
            if (!RunWhenDistant)
            {
                IsRunning = false;
            }
            else if (IsRunning)
            {
                IsRunning = (distance > StopRunningDistance);
            }
            else
            {
                IsRunning = (distance > StartRunningDistance);
            }
        
            return IsRunning;
        }
    }
}
