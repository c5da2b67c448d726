/*
 * Movement action that chases the AI context's target object. Each update it copies the object's
 * current position into AIContext.TargetPosition and then runs MoveToPosition's steering. Line of
 * sight is rechecked only after RefreshSightRate seconds. A missing target or a blocked view
 * zeroes the input and fails.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using IXNOREN.Utils;
using TaskStatus = BehaviorDesigner.Runtime.Tasks.TaskStatus;

namespace IXNOREN.AI.Tasks.Actions
{
    [TaskCategory("Movement")]
    public sealed class MoveToTarget : MoveToPosition
    {
        public float RefreshSightRate = 2.5f;
     
        private float LastLineOfSightCheck;
        
        public override void OnStart()
        {
            base.OnStart();
            
            // Starting the timer at start time means the first sight check comes only after
            // RefreshSightRate seconds, 2.5 s by default.
            LastLineOfSightCheck = Time.time;
        }

        public override TaskStatus OnUpdate()
        {
            var target = AIContext.TargetObject;
            
            if (target == null)
            {
                if (Controller != null) Controller.SetInputDirection(Vector3.zero);
                return TaskStatus.Failure;
            }
            
            // We shouldn't move towards target if we don't have a clear line of sight
            if ((Time.time - LastLineOfSightCheck) > RefreshSightRate)
            {
                var hasSight = LineOfSight.IsInSight(
                    Character.transform.position.AddY(1f), 
                    target.transform.position.AddY(1f),
                    MaxDistance,
                    LayerMasks.BlocksVisiblity,
                    target);

                if (!hasSight)
                {
                    if (Controller != null) Controller.SetInputDirection(Vector3.zero);
                    return TaskStatus.Failure;
                }

                // The timestamp advances only on a successful check; a failed check ends the task
                // anyway.
                LastLineOfSightCheck = Time.time;
            }
            
            // Written before base.OnUpdate, which reads AIContext.TargetPosition as its
            // destination.
            AIContext.TargetPosition = target.transform.position;
            
            return base.OnUpdate();
        }
    }
}
