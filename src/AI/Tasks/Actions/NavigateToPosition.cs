using BehaviorDesigner.Runtime.Tasks;
using Drawing;
using IXNOREN.World;
using UnityEngine;
using TaskStatus = BehaviorDesigner.Runtime.Tasks.TaskStatus;
using Unity.Mathematics;
using IXNOREN.Utils;

namespace IXNOREN.AI.Tasks.Actions
{
    /// <summary>
    /// Follows a pathfinding route to AIContext.TargetPosition. It succeeds at MinDistance or at
    /// the end of the path, and fails on a missing target, an out-of-bounds target, or a target
    /// beyond MaxDistance.
    /// </summary>
    [TaskCategory("Movement")]
    [TaskDescription("Uses pathfinding to construct a path to the target position and moves along it.")]
    public class NavigateToPosition : NavigationAction
    {
        public float MinDistance = 2f;
        
        public float MaxDistance = 150f;

        public bool XZAxisOnly = true;

        public bool RunWhenDistant = true;
        
        public float StartRunningDistance = 3f;
        
        public float StopRunningDistance = 1f;

        /// <summary>
        /// While false, the next direction query forces a path rebuild. It is cleared whenever the
        /// task finishes.
        /// </summary>
        private bool IsNavigating;
        private bool IsRunning;
        
        protected override Vector3 GetNavigationDestination()
        {
            // The zero fallback is reached only if the destination is queried without a position.
            // OnUpdate returns before that case.
            return AIContext.TargetPosition ?? Vector3.zero;
        }

        public override TaskStatus OnUpdate()
        {
            // Exit early if controller is null, then we cannot move, or there has been a major error
            if (Controller == null)
            {
                return Finished();
            }
            
            // Exit early if position is null, then target position is no longer known and pathing cannot begin, i.e. last target position was set null
            var position = AIContext.TargetPosition;
            if (position == null)
            {
                return Finished();
            }
            
            // Exit early if target position is out of the playable/world bounds
            if (!Systems.World.IsPositionInBoundsAndInMemory(position.Value.x, position.Value.z, Character.InMemoryRange))
            {
                return Finished();
            }
            
            // Store a calculated vector from the AI character's position to the target
            var toTarget = position.Value - gameObject.transform.position;

            // Magnitude is the length of the vector to the target (the distance in world units)
            var distanceToTarget = toTarget.magnitude;
            
            // Exit early if we are already withing the minimum distance
            if (distanceToTarget <= MinDistance)
            {
                return Finished(TaskStatus.Success);
            }
            
            // Quit early if target is beyond the specified max distance
            if (distanceToTarget > MaxDistance)
            {
                return Finished();
            }
            
            // The first frame, and any frame after finishing, forces a fresh path.
            Vector3 dir = GetMovementDirection(out var atEndOfPath, !IsNavigating);
            
            // If cannot find a valid movement direction towards the last known position
            if (atEndOfPath)
            {
                // At this point we assume that we have reached last known position
                // and therefore behavior tree should exit this task
                return Finished(TaskStatus.Success);
            }

            // Orientate AI towards the direction that points to the next position on navigation path
            // Note: Navigation for now we assumes AI is moving on XZ-plane at all time
            Controller.SetLookDirection(dir, Vector3.up);
            Controller.SetInputDirection(Vector3.forward);
            Controller.SetIsRunning(ShouldRun(distanceToTarget));
            
            IsNavigating = true;
            return TaskStatus.Running;
        }
        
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
        
        /// <summary>
        /// Defaults to Failure, unlike FollowTarget's helper. It checks for a null controller
        /// because it is also used when the controller is missing.
        /// </summary>
        protected TaskStatus Finished(TaskStatus status = TaskStatus.Failure)
        {
            IsNavigating = false;
            
            // Be sure to clear input direction once the AI has "stopped"
            if (Controller != null)
            {
                Controller.SetInputDirection(Vector3.zero);
            }

            return status;
        }
    }
}
