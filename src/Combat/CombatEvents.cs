/*
 * Relays combat start and end notifications. Each Trigger method raises its event with the same
 * arguments, and with no subscribers the call does nothing. Handlers run synchronously on the
 * caller's thread in subscription order.
 */
using System;

namespace IXNOREN.Combat
{
    public sealed class CombatEvents
    {
        public delegate void OnCombatStarted(Guid combatId, Guid entityAId, Guid entityBId, Guid initiatorId);
        public event OnCombatStarted CombatStartedEvent;
        public void TriggerCombatStartedEvent(Guid combatId, Guid entityAId, Guid entityBId, Guid initiatorId)
        {
            CombatStartedEvent?.Invoke(combatId, entityAId, entityBId, initiatorId);
        }

        /// <summary>
        /// End notifications carry the same four ids as the start, plus a CombatEndReason.
        /// </summary>
        public delegate void OnCombatEnded(Guid combatId, Guid entityAId, Guid entityBId, Guid initiatorId, CombatEndReason endReason);
        public event OnCombatEnded CombatEndedEvent;
        public void TriggerCombatEndedEvent(Guid combatId, Guid entityAId, Guid entityBId, Guid initiatorId, CombatEndReason endReason)
        {
            CombatEndedEvent?.Invoke(combatId, entityAId, entityBId, initiatorId, endReason);
        }
    }
}
