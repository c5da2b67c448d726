/*
 * Floating combat readout for one entity: it spawns scrolling numbers for that entity's health
 * changes and keeps an optional health bar above it. Start measures the entity's render height and
 * drops the bar for non-standard bar styles. Update follows the entity and destroys this object
 * once the entity is gone or no nonzero health change has arrived for 15 seconds.
 */
using System;
using IXNOREN.Entities;
using IXNOREN.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace IXNOREN.UI
{
    public sealed class CombatDisplay : IXNORENBehaviour
    {
        public Color StandardDamageColor = Color.white;
        public Color ZeroDamageColor = Color.gray;
        public Color HealingColor = Color.green;

        public GameObject CombatTextPrefab;
        public CombatInfoBar HealthBar;

        public Guid EntityGuid;

        /// <summary>
        /// Seconds without a nonzero health change before the display removes itself;
        /// AlertHealthModified refreshes the timestamp.
        /// </summary>
        private const float WaitPeriodForHealthEvent = 15.0f;

        /// <summary>
        /// Fallback height used when the entity has no render bounds; the display sits this far
        /// plus 0.1 above the entity's position.
        /// </summary>
        private float EntityHeight = 0.5f;
        private float TimeOfLastHealthEvent;

        private void Start()
        {
            Systems.Entities.Events.EntityHealthModifiedEvent += OnEntityHealthModified;

            var entity = Systems.Entities.GetEntity(EntityGuid);
            if (entity != null)
            {
                var combatBounds = entity.gameObject.GetEntireRenderBounds();
                if (combatBounds != null)
                    EntityHeight = combatBounds.Value.max.y - combatBounds.Value.min.y;
                
                // Only the standard style uses this bar. Destroy removes the CombatInfoBar
                // component, and deactivating the object hides what is left.
                if (entity.CombatBarStyle != CombatDisplayStyle.Standard && HealthBar != null)
                {
                    HealthBar.gameObject.SetActive(false);
                    Destroy(HealthBar);
                    HealthBar = null;
                }
            }
        }

        private void OnDestroy()
        {
            Systems.Entities.Events.EntityHealthModifiedEvent -= OnEntityHealthModified;
        }

        private void Update()
        {
            var entity = Systems.Entities.GetEntity(EntityGuid);
            if (entity != null)
            {
                UpdateHealthBar(entity);

                transform.position = entity.transform.position;
                // For an entity 1.8 units tall, the display sits 1.9 units above the entity's
                // pivot.
                transform.position = transform.position.AddY(EntityHeight + 0.1f);

                if (Time.time - TimeOfLastHealthEvent > WaitPeriodForHealthEvent)
                    Destroy(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }

        private void UpdateHealthBar(Entity entity)
        {
            if (HealthBar == null || entity.CombatBarStyle != CombatDisplayStyle.Standard)
                return;

            float currHealth = 0;
            float baseHealth = 1.0f;

            if (entity != null)
            {
                (currHealth, baseHealth) = entity.Stats.GetStatValue(StatType.Health);
            }

            HealthBar.Set(currHealth, baseHealth);

            // Once the bar is hidden at zero health, nothing in this class shows it again.
            if (currHealth.IsZero())
                HealthBar.gameObject.SetActive(false);
        }

        private void OnEntityHealthModified(Guid entityId, float amount, StatModificationDescriptor descriptor)
        {
            // Every display receives every entity's health events, so each one keeps only its own
            // entity's events; events more than 100 units from the player are dropped.
            if (entityId != EntityGuid)
                return;

            // Spam reduction
            if (Vector3.Distance(descriptor.Point, Systems.PlayerData.PlayerGo.transform.position) > 100)
                return;

            AlertHealthModified(amount, descriptor);
        }

        public void AlertHealthModified(float amount, StatModificationDescriptor descriptor)
        {
            if (!amount.IsZero())
                TimeOfLastHealthEvent = Time.time;
            
            var go = Instantiate(CombatTextPrefab);
            go.name = $"Combat Text ({amount})";
            go.transform.position = descriptor.Point;
            
            var combatText = go.GetComponent<ScrollingCombatText>();
            // The sign shows only through the color; for example, -12.34 becomes "12.3" in the
            // damage color.
            combatText.Text.text = $"{Mathf.Abs(amount):0.#}";

            if (amount.IsZero())
                combatText.Text.color = ZeroDamageColor;
            else if (amount > 0.0f)
                combatText.Text.color = HealingColor;
            else
                combatText.Text.color = StandardDamageColor;
        }
    }
}
