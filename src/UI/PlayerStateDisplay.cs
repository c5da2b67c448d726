/*
 * Keeps the player's health and stamina bars and the combat indicator current. Start subscribes to
 * stat and combat events and sets both bars at once. Stat events for the player re-read both
 * values. Combat events change the indicator colour when the player is one of the two sides.
 */
using System;
using IXNOREN.Combat;
using IXNOREN.Entities;
using IXNOREN.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace IXNOREN.UI
{
    public sealed class PlayerStateDisplay : IXNORENBehaviour
    {
        public CombatInfoBar HealthBar;
        public CombatInfoBar StaminaBar;
        public RawImage      CombatIndicator;
        public Color         CombatIndicatorColorInactive;
        public Color         CombatIndicatorColorActive;

        private void Start()
        {
            Systems.Entities.Events.EntityStatsLoadedEvent      += OnEntityStatsLoaded;
            Systems.Entities.Events.GlobalEntityStatModifiedEvent += OnEntityStatModified;
            Systems.Combat.Events.CombatStartedEvent            += OnCombatStarted;
            Systems.Combat.Events.CombatEndedEvent              += OnCombatEnded;

            UpdateStats();
        }

        private void OnDestroy()
        {
            Systems.Entities.Events.EntityStatsLoadedEvent        -= OnEntityStatsLoaded;
            Systems.Entities.Events.GlobalEntityStatModifiedEvent -= OnEntityStatModified;
            Systems.Combat.Events.CombatStartedEvent              -= OnCombatStarted;
            Systems.Combat.Events.CombatEndedEvent                -= OnCombatEnded;
        }

        private void UpdateStats()
        {
            // Both bars are re-read together whichever stat changed, so one handler covers every
            // stat event.
            HealthBar.Set( Systems.PlayerData.Player.Stats.GetStatValue(StatType.Health)  );
            StaminaBar.Set(Systems.PlayerData.Player.Stats.GetStatValue(StatType.Stamina) );
        }

        private void OnEntityStatsLoaded(Guid entityId)
        {
            var entity = Systems.Entities.GetEntity(entityId);
            if (entity == null || !entity.IsPlayer)
                return;

            UpdateStats();
        }

        private void OnEntityStatModified(Guid entityId, StatType stat, float amount)
        {
            var entity = Systems.Entities.GetEntity(entityId);
            // Changes from entities other than the player, and changes whose amount is within
            // 0.0001 of zero, skip the refresh.
            if (entity == null || !entity.IsPlayer || amount.IsZero(0.0001f))
                return;

            UpdateStats();
        }

        private void OnCombatStarted(Guid combatId, Guid entityAId, Guid entityBId, Guid initiatorId)
        {
            // Either side of the new combat being the player turns the indicator to the active
            // colour.
            if (entityAId == Systems.PlayerData.Player.InstanceGuid || entityBId == Systems.PlayerData.Player.InstanceGuid)
                OnCombatStateChanged(true);
        }

        private void OnCombatEnded(Guid combatId, Guid entityAId, Guid entityBId, Guid initiatorId, CombatEndReason endReason)
        {
            // The indicator goes back to inactive only when the tracker reports no remaining
            // combat. In two overlapping fights, ending one keeps it active.
            if( entityAId == Systems.PlayerData.PlayerId || entityBId == Systems.PlayerData.PlayerId )
                if ( !Systems.Combat.Tracker.IsPlayerInCombat() )
                    OnCombatStateChanged(false);
        }

        private void OnCombatStateChanged(bool combatActive)
        {
            if (combatActive)
                CombatIndicator.color = CombatIndicatorColorActive;
            else
                CombatIndicator.color = CombatIndicatorColorInactive;
        }
    }
}
