/*
 * Reports whether the entity's current position passes its EntityPositionValidator. Each update
 * also copies the validator's last valid position into the AI context, so movement tasks can fall
 * back to it.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace IXNOREN.AI.Tasks.Conditionals
{
    [TaskCategory("Movement")]
    [TaskDescription("Verifies that the current position is valid (in-memory). Updates the AIContext.LastValidPosition property.")]
    public sealed class IsPositionValid : IXNORENConditional
    {
        public SharedVector3 LastValidPosition;

        public override void OnStart()
        {
            base.OnStart();

            if (PositionValidator != null)
            {
                // Seeds the shared variable once at start; Update writes only AIContext, not this
                // variable.
                LastValidPosition.Value = PositionValidator.LastValidPosition;
            }
            else
            {
                Logger.Warning($"IsPositionValid AI conditional on an entity that does not have an EntityPositionValidator component.");
            }
        }

        protected override TaskStatus Update()
        {
            if (PositionValidator == null)
            {
                // Entities without a validator are treated as always valid.
                return TaskStatus.Success;
            }
            
            AIContext.LastValidPosition = PositionValidator.LastValidPosition;
            
            if (PositionValidator.IsCurrentPositionValid)
            {
                return TaskStatus.Success;
            }

            return TaskStatus.Failure;
        }
    }
}
