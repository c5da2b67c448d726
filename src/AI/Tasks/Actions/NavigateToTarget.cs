using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using TaskStatus = BehaviorDesigner.Runtime.Tasks.TaskStatus;

namespace IXNOREN.AI.Tasks.Actions
{
    /// <summary>
    /// Pathfinds towards the target object's live position. It gives up after MaxFollowTime
    /// seconds.
    /// </summary>
    [TaskCategory("Movement")]
    [TaskDescription("Uses pathfinding to construct a path to the target object and moves along it.")]
    public sealed class NavigateToTarget : NavigateToPosition
    {
        public float MaxFollowTime = 2.5f;
        
        private float FollowStartTime;
        
        public override void OnStart()
        {
            base.OnStart();
            
            FollowStartTime = Time.time;
        }

        public override TaskStatus OnUpdate()
        {
            // Don't allow AI to pathfind towards a position forever (e.g. player ran far away)
            // Giving up stops the character as the base's own failures do.
            if ((Time.time - FollowStartTime) > MaxFollowTime)
            {
                return Finished();
            }
            
            // Confirm we have a target object to pathfind towards and move along a path to reach
            var target = AIContext.TargetObject;
            if (target == null)
            {
                return Finished();
            }
            
            // Use a fresh vector so that target object's reference on AI memory is not accidentally changed
            AIContext.TargetPosition = target.transform.position;
            
            return base.OnUpdate();
        }
    }
}
