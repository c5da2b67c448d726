using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using IXNOREN.World;
using IXNOREN.Utils;
using TaskStatus = BehaviorDesigner.Runtime.Tasks.TaskStatus;

namespace IXNOREN.AI.Tasks.Actions
{
    /// <summary>
    /// Pathfinds to LastTargetPosition. It gives up after MaxFollowTime seconds, measured from the
    /// task's start.
    /// </summary>
    [TaskCategory("Movement")]
    [TaskDescription("Uses pathfinding to construct a path to the last known target position and moves along it.")]
    public sealed class NavigateToLastTargetPosition : NavigateToPosition
    {
        public float MaxFollowTime = 1f;

        private float FollowStartTime;
        
        public override void OnStart()
        {
            base.OnStart();
            
            FollowStartTime = Time.time;
        }

        public override TaskStatus OnUpdate()
        {
            // Don't allow AI to pathfind towards a position forever (e.g. player ran far away)
            if ((Time.time - FollowStartTime) > MaxFollowTime)
            {
                return Finished();
            }
            
            // Confirm we have a last position to pathfind towards and move along a path to reach
            var targetPosition = AIContext.LastTargetPosition;
            if (targetPosition == null)
            {
                return Finished();
            }
            
            // Use a fresh vector so that AI memory is not accidentally modified
            AIContext.TargetPosition = targetPosition.Value;
            
            return base.OnUpdate();
        }
    }
}
