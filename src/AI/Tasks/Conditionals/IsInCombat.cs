/*
 * Conditional that reports combat state from the shared AI context instead of asking the tracker
 * on every tick. On start it hooks the combat system's started and ended events, whose handlers
 * write IsInCombat into the context for fights involving this entity, and Update only reads that
 * flag. The subscriptions are dropped again in OnDestroy.
 */
using System;
using BehaviorDesigner.Runtime.Tasks;
using IXNOREN.Combat;

namespace IXNOREN.AI.Tasks.Conditionals
{
    [TaskCategory("Combat")]
    [TaskDescription("Succeeds if the entity is in combat according to the Combat Tracker.")]
    public sealed class IsInCombat : IXNORENConditional
    {
        public bool SetNearestCombatantAsTarget;

        public override void OnStart()
        {
            base.OnStart();

            // Subscribes on each start; removing first keeps a single handler when the task starts
            // again without being destroyed.
            Systems.Combat.Events.CombatStartedEvent -= OnCombatStarted;
            Systems.Combat.Events.CombatEndedEvent -= OnCombatEnded;
            Systems.Combat.Events.CombatStartedEvent += OnCombatStarted;
            Systems.Combat.Events.CombatEndedEvent += OnCombatEnded;
        }

        protected override void OnDestroy()
        {
            Systems.Combat.Events.CombatStartedEvent -= OnCombatStarted;
            Systems.Combat.Events.CombatEndedEvent -= OnCombatEnded;
        }

        protected override TaskStatus Update()
        {
            // An unset flag, meaning no event for this entity has arrived yet, counts as not in
            // combat.
            if (AIContext.IsInCombat.HasValue)
            {
                if (AIContext.IsInCombat.Value)
                {
                    return TaskStatus.Success;
                }
            }

            return TaskStatus.Failure;
        }

        /// <summary>
        /// Handles the combat started event.
        /// </summary>
        private void OnCombatStarted(Guid combatId, Guid entityAId, Guid entityBId, Guid initiatorId)
        {
            // Events for fights between other entities are ignored; this entity must be one of the
            // two participants.
            if (entityAId != BaseEntity.InstanceGuid && entityBId != BaseEntity.InstanceGuid)
            {
                return;
            }
            AIContext.IsInCombat = true;
        }

        /// <summary>
        /// Handles the combat ended event.
        /// </summary>
        private void OnCombatEnded(Guid combatId, Guid entityAId, Guid entityBId, Guid initiatorId, CombatEndReason endReason)
        {
            if (entityAId != BaseEntity.InstanceGuid && entityBId != BaseEntity.InstanceGuid)
            {
                return;
            }
            // One combat ending does not imply peace, so the tracker is asked again and an entity
            // still in another fight stays flagged.
            AIContext.IsInCombat = Systems.Combat.Tracker.IsEntityInCombat(BaseEntity.InstanceGuid);
        }
    }
}
