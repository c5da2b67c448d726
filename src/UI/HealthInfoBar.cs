/*
 * Health bar variant that also passes the shader a previous progress level and an update time, so
 * the material can show recent health loss. Initialize enables the HEALTH_BAR keyword and seeds
 * both levels from the player's health. If no player exists yet, it waits for the player-spawned
 * event and unsubscribes after the first one.
 */
using IXNOREN.Entities;
using IXNOREN.General.Rendering;
using IXNOREN.Utils;
using UnityEngine;

namespace IXNOREN.UI
{
    public sealed class HealthInfoBar : CombatInfoBar
    {
        private const float HealthLossHighlightDuration = 2.0f;

        private float LastUpdateTime;
        private float LastProgress;
        private float CurrProgress;

        private bool RegisteredToPlayerEvent;
        
        protected override void Initialize()
        {
            Material.EnableKeyword("HEALTH_BAR");
            
            if (Systems.PlayerData.Player != null)
            {
                OnPlayerSpawned(Systems.PlayerData.Player, null);
            }
            else
            {
                Systems.Entities.Events.PlayerSpawnedEvent += OnPlayerSpawned;
                RegisteredToPlayerEvent = true;
            }
        }

        protected override void UpdateMaterial(float currValue, float baseValue)
        {
            float dt = Time.time - LastUpdateTime;
            LastUpdateTime = Time.time;

            // LastProgress keeps the older level while updates keep arriving within 2 seconds. For
            // example, a drop from 1.0 to 0.8 sends Progress 0.8 and PreviousProgress 1.0. That
            // holds until a gap longer than 2 seconds, or a stored level above LastProgress, lets
            // it catch up. The check reads the CurrProgress from the previous update, so it lags
            // by one update.
            if (CurrProgress > LastProgress ||
                LastProgress.IsZero() ||
                dt > HealthLossHighlightDuration)
            {
                LastProgress = CurrProgress;
            }
            
            CurrProgress = baseValue.IsZero() ? 0.0f : Mathf.Clamp01(currValue / baseValue);
            Material.SetFloat(ShaderIds.Progress, CurrProgress);
            Material.SetFloat(ShaderIds.PreviousProgress, LastProgress);
            Material.SetFloat(ShaderIds.LastUpdateTime, LastUpdateTime);
        }

        private void OnPlayerSpawned(HumanoidEntity player, string sceneId)
        {
            var (health, maxHealth) = player.Stats.GetStatValue(StatType.Health);
            
            CurrProgress = maxHealth.IsZero() ? 0.0f : Mathf.Clamp01(health / maxHealth);
            LastProgress = CurrProgress;

            if (RegisteredToPlayerEvent)
            {
                Systems.Entities.Events.PlayerSpawnedEvent -= OnPlayerSpawned;
                RegisteredToPlayerEvent = false;
            }
        }
    }
}
