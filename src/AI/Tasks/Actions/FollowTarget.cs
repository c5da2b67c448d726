using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using TaskStatus = BehaviorDesigner.Runtime.Tasks.TaskStatus;
using IXNOREN.Utils;
using Vector3 = UnityEngine.Vector3;

namespace IXNOREN.AI.Tasks.Actions
{
    /// <summary>
    /// Follows the target. It steers straight at the target when the target is visible and close,
    /// and otherwise uses pathfinding. It can stop, hold position or back away once within
    /// MinDistance.
    /// </summary>
    [TaskCategory("Movement")]
    public sealed class FollowTarget : NavigationAction
    {
        public float MinDistance = 1f;
        
        public float MaxDistance = 150f;

        public bool XZAxisOnly = true;

        public bool ExitWhenNearby = true;
        
        public bool MaintainMinimumDistance = true;

        public bool RunWhenDistant = true;
        
        public float StartRunningDistance = 3f;

        public float StopRunningDistance = 1f;

        public float StartNavigatingDistance = 10f;
        
        public float VisibilityRefreshRate = 2f;
        
        public float VisibilityTimeout = 2f;

        #region Runtime State
        
        private bool IsNavigating;
        private bool IsRunning;
        /// <summary>
        /// LastVisibilityCheck starts at zero, so the first update always runs a fresh
        /// line-of-sight check.
        /// </summary>
        private float LastVisibilityCheck = 0f;
        public float LastTimeVisible = 0f;
        private bool IsTargetVisible;
        private Vector3 TargetPosition;
        private bool IsPathEnded;
        private float PathEndedTime;
        
        #endregion

        #region Behavior Tree
        
        public override void OnStart()
        {
            base.OnStart();
            
            LastVisibilityCheck = 0f;
            LastTimeVisible = 0f;
            IsPathEnded = false;
            // Seeds visibility from the shared context until the first raycast replaces it.
            IsTargetVisible = AIContext.IsTargetInSight ?? false;
            TargetPosition = GetCurrentTargetPosition();
        }

        public override TaskStatus OnUpdate()
        {
            UpdateTargetAndVisibility();
            
            // Store a calculated vector from the AI character's position to the target
            Vector3 toTarget = TargetPosition - Character.transform.position;

            // Calculate a normalized (i.e. unit length/direction only) vector from AI charater to target position
            Vector3 toTargetDirection = XZAxisOnly ? toTarget.normalized.xnz() : toTarget.normalized;

            // Magnitude is the length of the vector to the target (the distance in world units)
            var distanceToTarget = toTarget.magnitude;

            // Exit early if target position is invalid, OOB, etc.
            if (!IsPositionValid(distanceToTarget))
            {
                return Finished(TaskStatus.Failure);
            }

            if (distanceToTarget <= MinDistance)
            {
                if (ExitWhenNearby)
                {
                    return Finished(TaskStatus.Success);
                }
                
                // If minimum distance is exceeded, back away or stand still
                if (MaintainMinimumDistance && distanceToTarget < (MinDistance * 0.8f))
                {
                    return MaintainDistance(toTargetDirection);
                }
                
                return StandAndFaceTarget(toTargetDirection);
            }
        
            // Only the side effect on IsRunning is used here. Its return value is ignored.
            ShouldRun(distanceToTarget);
        
            // If we can still directly see target and are within start distance, move directly to the target
            if (IsTargetVisible && distanceToTarget < StartNavigatingDistance)
            {
                return MoveToTarget(toTargetDirection);
            }
            
            // Otherwise if we don't have line of sight or target is far, use line-of-sight then navigation as needed
            return NavigateToTarget(toTargetDirection);
        }
        #endregion

        #region Movement Methods
        
        private TaskStatus MoveToTarget(Vector3 toTargetDir)
        {
            // Clearing this makes the next navigation call force a path refresh, because steering
            // directly may have left the old path stale.
            IsNavigating = false;
            
            // Move directly towards the target
            Controller.SetLookDirection(toTargetDir, Vector3.up);
            Controller.SetInputDirection(Vector3.forward);
            Controller.SetIsRunning(IsRunning);
        
            return TaskStatus.Running;
        }
        
        private TaskStatus MaintainDistance(Vector3 toTargetDir)
        {
            IsNavigating = false;
            IsRunning = false;

            // Back up while facing the target
            Controller.SetLookDirection(toTargetDir, Vector3.up);
            Controller.SetInputDirection(Vector3.back);
            Controller.SetIsRunning(false);

            return TaskStatus.Running;
        }
        
        private TaskStatus StandAndFaceTarget(Vector3 toTargetDir)
        {
            IsNavigating = false;
            IsRunning = false;

            // Stand still and face the target
            Controller.SetLookDirection(toTargetDir, Vector3.up);
            Controller.SetInputDirection(Vector3.zero);
            Controller.SetIsRunning(false);

            return TaskStatus.Running;
        }
        
        private TaskStatus NavigateToTarget(Vector3 toTargetDir)
        {
            // Forces a path rebuild when switching in from direct movement or standing still.
            Vector3 dir = GetMovementDirection(out bool atEndOfPath, !IsNavigating);

            // If cannot find a valid movement direction towards the target, and have already begun navigating, then potentially this is end of path
            if (atEndOfPath)
            {
                // This might be an anomaly or invalid path to reach the target
                if (!IsPathEnded)
                {
                    IsPathEnded = true;
                    PathEndedTime = Time.time;
                    return TaskStatus.Running;
                }

                // It's possible for the AI to approach directory before offering an opportunity for
                // line of sight checks, so we'll attempt to move directly towards the target for a period of time.
                var timeSincePathEnded = Time.time - PathEndedTime;
                
                // For two seconds after the path ends, the task steers directly at the target.
                // After that it assumes the destination was reached and succeeds.
                if (timeSincePathEnded < 2f)
                {
                    return MoveToTarget(toTargetDir);
                }

                // This is end of path, stop navigation and assume we have reached the destination
                return Finished(TaskStatus.Success);
            }

            // Any valid direction resets the end-of-path grace window.
            IsPathEnded = false;
            
            // Orientate AI towards the direction that points to the next position on navigation path
            Controller.SetLookDirection(dir, Vector3.up);
            Controller.SetInputDirection(Vector3.forward);
            Controller.SetIsRunning(IsRunning);
            
            IsNavigating = true;
            return TaskStatus.Running;
        }
        #endregion

        #region Utilities Methods
        
        private void UpdateTargetAndVisibility()
        {
            // Raycasts at most once every VisibilityRefreshRate seconds. Both points are raised 1
            // unit to avoid hitting the ground.
            if ((Time.time - LastVisibilityCheck) >= VisibilityRefreshRate)
            {
                IsTargetVisible = LineOfSight.IsInSight(Character.transform.position.AddY(1f), TargetPosition.AddY(1f), 
                    MaxDistance, LayerMasks.BlocksVisiblity, AIContext.TargetObject);

                LastVisibilityCheck = Time.time;
            }

            if (IsTargetVisible)
            {
                LastTimeVisible = Time.time;
                TargetPosition = GetCurrentTargetPosition();
            }
            else if ((Time.time - LastTimeVisible) < VisibilityTimeout)
            {
                TargetPosition = GetCurrentTargetPosition();
            }

            // Publishes position and visibility so that other tasks see what this follower sees.
            AIContext.TargetPosition = TargetPosition;
            AIContext.IsTargetInSight = IsTargetVisible;
        }

        private bool IsPositionValid(float distance)
        {
            // Quit early if target position is out of the playable/world bounds
            if (!Systems.World.IsPositionInBoundsAndInMemory(TargetPosition.x, TargetPosition.z, Character.InMemoryRange))
            {
                return false;
            }

            // Quit early if target is beyond the specified max distance
            if (distance > MaxDistance)
            {
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Hysteresis: with the defaults, running starts above 3 and continues until the distance
        /// drops to 1 or less. This avoids toggling around a single threshold.
        /// </summary>
        private bool ShouldRun(float distance)
        {
            // Only perform increment/decrement the run intensity of the AI if the AI should run (i.e. the AI has RunWhenDistant flag set)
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
        /// Always clears input, so the character does not keep walking after the task returns.
        /// </summary>
        private TaskStatus Finished(TaskStatus status = TaskStatus.Success)
        {
            IsNavigating = false;
        
            // Be sure to clear input direction once the AI has "stopped"
            Controller.SetInputDirection(Vector3.zero);

            return status;
        }
        
        /// <summary>
        /// Prefers the live object. It falls back to the stored context position, and then to the
        /// world origin.
        /// </summary>
        private Vector3 GetCurrentTargetPosition()
        {
            if (AIContext.TargetObject != null)
            {
                return AIContext.TargetObject.transform.position;
            }

            if (AIContext.TargetPosition.HasValue)
            {
                return AIContext.TargetPosition.Value;
            }
            
            return Vector3.zero;
        }
        
        protected override Vector3 GetNavigationDestination()
        {
            return TargetPosition;
        }
        
        #endregion
    }
}
