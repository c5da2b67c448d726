/*
 * Creates at most one CombatDisplay per damaged non-player entity within 50 units of the player,
 * and tracks each display by entity id. Later events for that entity are left to the display's own
 * subscription. A throttled Update drops entries whose display object has been destroyed, so the
 * entity's next health change can create a new display.
 */
using System;
using System.Collections.Generic;
using IXNOREN.Entities;
using UnityEngine;

namespace IXNOREN.UI
{
    public sealed class CombatDisplayManager : IXNORENBehaviour
    {
        public GameObject CombatDisplayPrefab;

        private Dictionary<Guid, GameObject> CombatDisplays = new Dictionary<Guid, GameObject>();

        public override bool ShouldThrottle
            => true;
        
        public override float ThrottleWait
            => 0.5f;

        private void Start()
        {
            Systems.Entities.Events.EntityHealthModifiedEvent += OnEntityHealthModified;
        }

        private void OnDestroy()
        {
            Systems.Entities.Events.EntityHealthModifiedEvent -= OnEntityHealthModified;
        }

        private void Update()
        {
            if (!SceneReady() || IsThrottled())
                return;

            CullDeadDisplays();
        }

        private void CullDeadDisplays()
        {
            var deadDisplays = new List<Guid>();
            
            foreach (var entry in CombatDisplays)
            {
                // Destroyed Unity objects compare equal to null, which finds displays that removed
                // themselves. Removal waits for a second loop because the dictionary can't change
                // while it is being enumerated.
                if (entry.Value == null)
                    deadDisplays.Add(entry.Key);
            }

            foreach (var deadEntry in deadDisplays)
                CombatDisplays.Remove(deadEntry);
        }

        private void OnEntityHealthModified(Guid entityId, float amount, StatModificationDescriptor descriptor)
        {
            if (CombatDisplays.ContainsKey(entityId))
                return;

            var entity = Systems.Entities.GetEntity(entityId);
            if (entity == null)
                return;

            if (entity.IsPlayer)
                return;
            
            // Spam reduction
            if (Vector3.Distance(descriptor.Point, Systems.PlayerData.PlayerGo.transform.position) > 50)
                return;

            var go = Instantiate(CombatDisplayPrefab);
            go.name = $"Combat Display for {entityId}";
            go.transform.position = entity.transform.position;
            
            var combatDisplay = go.GetComponent<CombatDisplay>();
            combatDisplay.EntityGuid = entityId;
            // The new display's Start has not run yet, so it has not subscribed and would miss
            // this event; the event is passed in directly instead.
            combatDisplay.AlertHealthModified(amount, descriptor);

            CombatDisplays[entityId] = go;
        }
    }
}
