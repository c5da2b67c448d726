#nullable enable
using System;
using System.Collections.Generic;
using IXNOREN.Utils;
using UnityEngine;

namespace IXNOREN.Combat
{
    /// <summary>
    /// Tracks active combats between pairs of entities. Each combat is indexed both by its id and
    /// under both participants' entity ids, and the two indexes must be kept in step: every id in
    /// EntityCombatMap is expected to exist in ActiveCombats.
    /// </summary>
    public sealed class CombatTracker : IXNORENBehaviour
    {
        private CombatManager CombatManager = null!;
        /// <summary>
        /// Range checks run at most once per ThrottleWait (one second), gated by IsUpdateReady in
        /// OnUpdate.
        /// </summary>
        public override bool ShouldThrottle => true;
        public override float ThrottleWait => 1f;

        //Key = CombatId
        private Dictionary<Guid, TrackedCombat> ActiveCombats = new Dictionary<Guid, TrackedCombat>();

        //Key = EntityId
        private Dictionary<Guid, List<Guid>>    EntityCombatMap = new Dictionary<Guid, List<Guid>>();
        
        //Combats we want to end at the end of the tracker update
        //Key = CombatId
        //Reason = Out of range, died, etc.
        private Dictionary<Guid, CombatEndReason> CombatsToEnd = new Dictionary<Guid, CombatEndReason>();
        
        /// <summary>
        /// Must be called before any other member, since every event trigger and entity lookup goes
        /// through CombatManager.
        /// </summary>
        public void Setup(CombatManager parent)
        {
            CombatManager = parent;

            CombatManager.Systems.Entities.Events.EntityHealthModifiedEvent += OnEntityHealthModified;
            CombatManager.Systems.Entities.Events.CharacterUnloadedEvent += OnCharacterUnloaded;
            CombatManager.Systems.Entities.Events.CharacterDestroyedEvent += OnCharacterDestroyed;
            CombatManager.Systems.Entities.Events.CharacterDeathEvent += OnCharacterDeath;
        }

        /// <summary>
        /// Unsubscribes the exact handlers added in Setup so the entity events stop reaching this
        /// tracker.
        /// </summary>
        public void Shutdown()
        {
            CombatManager.Systems.Entities.Events.EntityHealthModifiedEvent -= OnEntityHealthModified;
            CombatManager.Systems.Entities.Events.CharacterUnloadedEvent -= OnCharacterUnloaded;
            CombatManager.Systems.Entities.Events.CharacterDestroyedEvent -= OnCharacterDestroyed;
            CombatManager.Systems.Entities.Events.CharacterDeathEvent -= OnCharacterDeath;
        }
        
        public void OnUpdate()
        {
            if (!IsUpdateReady())
                return;
            
            // Range checks only queue combats; ending happens afterwards so ActiveCombats is not
            // modified while it is being enumerated.
            UpdateCombatsForRange();
            EndQueuedCombats();
        }

        /// <summary>
        /// Queues combats whose entities can no longer be resolved or are more than 50 units apart.
        /// </summary>
        private void UpdateCombatsForRange()
        {
            if (ActiveCombats.Count == 0)
                return;
            
            foreach (TrackedCombat ActiveCombat in ActiveCombats.Values)
            {
                Entities.Entity? EntityA = Systems.Entities.GetEntity(ActiveCombat.EntityA);
                Entities.Entity? EntityB = Systems.Entities.GetEntity(ActiveCombat.EntityB);

                if (EntityA == null || EntityB == null)
                {
                    // Add throws on a duplicate key, so a combat must not already be queued when
                    // this runs; CombatsToEnd is always drained in the same update.
                    CombatsToEnd.Add(ActiveCombat.CombatId, CombatEndReason.Unloaded);
                    continue;
                }

                if(Vector3.Distance(EntityA.transform.position, EntityB.transform.position) > 50f)
                    CombatsToEnd.Add(ActiveCombat.CombatId, CombatEndReason.OutOfRange);
            }
        }
        
        private void EndQueuedCombats()
        {
            if(CombatsToEnd.Count == 0)
                return;

            //EndCombat removes entries from ActiveCombats/EntityCombatMap, but CombatsToEnd is a
            //distinct dictionary that we fully drain here. No cross-collection modification during foreach.
            foreach (KeyValuePair<Guid, CombatEndReason> CombatToEnd in CombatsToEnd)
                EndCombat(CombatToEnd.Key, CombatToEnd.Value);
            
            // Cleared only after every queued combat has been ended, so nothing carries over to
            // the next throttled update.
            CombatsToEnd.Clear();
        }
        
        /// <summary>
        /// Ends every combat the entity takes part in, on either side. Returns false when the
        /// entity had none.
        /// </summary>
        public bool EndCombatInvolving(Guid entityId, CombatEndReason reason)
        {
            List<TrackedCombat> EntityCombats = GetCombatsForEntity(entityId);
            if (EntityCombats.Count == 0)
                return false;
            
            //GetCombatsForEntity already returns a new list, so there is no modification during
            //iteration despite EndCombat removing from ActiveCombats/EntityCombatMap.
            foreach(TrackedCombat EntityCombat in EntityCombats)
                EndCombat(EntityCombat.CombatId, reason);

            return true;
        }

        /// <summary>
        /// Only matches combats where entityIdA sits on side A and entityIdB on side B; the
        /// reversed pairing is not found. Ends at most one combat.
        /// </summary>
        public bool EndCombatBetween(Guid entityIdA, Guid entityIdB, CombatEndReason reason)
        {
            List<TrackedCombat> EntityCombats = GetCombatsForEntity(entityIdA);
            if (EntityCombats.Count == 0)
                return false;
            
            //Note: this iterates a List snapshot and EndCombat removes from ActiveCombats/EntityCombatMap.
            //Safe since the snapshot is independent, but we return right after ending on match anyway.
            foreach (TrackedCombat EntityCombat in EntityCombats)
            {
                if (EntityCombat.EntityB == entityIdB)
                    return EndCombat(EntityCombat.CombatId, reason);
            }

            return false;
        }

        /// <summary>
        /// Returns false when the id is unknown, for example when the combat has already ended.
        /// </summary>
        public bool EndCombat(Guid combatId, CombatEndReason reason)
        {
            TrackedCombat Combat = GetCombat(combatId);
            return EndCombat(Combat, reason);
        }

        /// <summary>
        /// Removes the combat from both participants' lists and from ActiveCombats, then raises the
        /// ended event. Returns false on null.
        /// </summary>
        public bool EndCombat(TrackedCombat combat, CombatEndReason reason)
        {
            if (combat == null)
                return false;

            //Mutative-by-design:
            //Both sides drop the combat. Note that EntityA and EntityB lose their copy of the combat.
            if (EntityCombatMap.TryGetValue(combat.EntityA, out List<Guid> EntityACombats))
            {
                for (int i = 0; i < EntityACombats.Count; i++)
                {
                    if (EntityACombats[i] == combat.CombatId)
                    {
                        EntityACombats.RemoveUnorderedAt(i);
                        break;
                    }
                }
                
                // Empty lists are removed so that IsEntityInCombat can rely on key presence alone.
                if (EntityACombats.Count == 0)
                    EntityCombatMap.Remove(combat.EntityA);
            }
            
            if (EntityCombatMap.TryGetValue(combat.EntityB, out List<Guid> EntityBCombats))
            {
                for (int i = 0; i < EntityBCombats.Count; i++)
                {
                    if (EntityBCombats[i] == combat.CombatId)
                    {
                        EntityBCombats.RemoveUnorderedAt(i);
                        break;
                    }
                }
                
                if (EntityBCombats.Count == 0)
                    EntityCombatMap.Remove(combat.EntityB);
            }
            
            // Removed last so the combat's data is still intact when the ended event is raised.
            ActiveCombats.Remove(combat.CombatId);
            
            CombatManager.Events.TriggerCombatEndedEvent(combat.CombatId, combat.EntityA, combat.EntityB, combat.Initiator, reason);
            return true;
        }
        
        public bool IsEntityInCombat(Guid entityId)
        {
            // True while the entity has at least one entry, because EndCombat drops the key once
            // its list is empty.
            return EntityCombatMap.ContainsKey(entityId);
        }

        public bool IsPlayerInCombat()
        {
            return IsEntityInCombat(GameManager.Instance.PlayerData.PlayerId);
        }
        
        //Note: MAY RETURN EMPTY LIST!
        public List<TrackedCombat> GetCombatsForEntity(Guid entityId)
        {
            if (EntityCombatMap.TryGetValue(entityId, out List<Guid> Combats))
            {
                // Indexes ActiveCombats directly, which throws if the two maps have drifted apart.
                List<TrackedCombat> ForEntity = new List<TrackedCombat>(Combats.Count);
                foreach (Guid combat in Combats)
                    ForEntity.Add(ActiveCombats[combat]);
                
                return ForEntity;
            }
            
            return new List<TrackedCombat>();
        }
        
        //Note: CAN RETURN NULL!
        //Use to return the closest tracked combat for the entityId. Not sure if we actually need this.
        //Keeping it for now.
        public TrackedCombat? GetNearestCombatForEntity(Guid entityId)
        {
            List<TrackedCombat> Combats = GetCombatsForEntity(entityId);
            if (Combats.Count == 0)
                return null;
            
            if (Combats.Count == 1)
                return Combats[0];
            
            // Combats whose entities cannot be resolved are skipped, so this can still return null
            // when more than one combat exists.
            TrackedCombat? Nearest = null;
            float NearestDistance = float.MaxValue;
            foreach (TrackedCombat Combat in Combats)
            {
                Entities.Entity? EntityA = CombatManager.Systems.Entities.GetEntity(Combat.EntityA);
                Entities.Entity? EntityB = CombatManager.Systems.Entities.GetEntity(Combat.EntityB);
                
                if(EntityA == null || EntityB == null)
                    continue;
                
                float Distance = Vector3.Distance(EntityA.transform.position, EntityB.transform.position);
                if (Distance < NearestDistance)
                {
                    NearestDistance = Distance;
                    Nearest = Combat;
                }
            }

            return Nearest;
        }

        //Note: CAN RETURN NULL!
        public TrackedCombat? GetCombat(Guid combatId)
        {
            ActiveCombats.TryGetValue(combatId, out TrackedCombat? Combat);
            return Combat;
        }

        //Note: CAN RETURN NULL!
        public TrackedCombat? GetCombatBetween(Guid entityA, Guid entityB)
        {
            List<TrackedCombat> Combats = GetCombatsForEntity(entityA);
            if(Combats.Count == 0)
                return null;

            foreach (TrackedCombat Combat in Combats)
            {
                // Like EndCombatBetween, only entityB on side B matches.
                if (Combat.EntityB == entityB)
                    return Combat;
            }

            return null;
        }
        
        /// <summary>
        /// Returns the existing combat when entityA is already fighting entityB on side B;
        /// otherwise creates a new combat.
        /// </summary>
        public TrackedCombat StartCombatBetween(Guid entityA, Guid entityB, Guid initiator)
        {
            TrackedCombat? existing = GetCombatBetween(entityA, entityB);
            if (existing != null)
                return existing;

            TrackedCombat combat = new TrackedCombat(entityA, entityB, initiator);
            // Registered before the entity lists are updated and before the started event, so
            // handlers can look it up.
            ActiveCombats[combat.CombatId] = combat;

            if (EntityCombatMap.ContainsKey(entityA))
                EntityCombatMap[entityA].Add(combat.CombatId);
            else 
                EntityCombatMap[entityA] = new List<Guid>() { combat.CombatId };
            
            if (EntityCombatMap.ContainsKey(entityB))
                EntityCombatMap[entityB].Add(combat.CombatId);
            else
                EntityCombatMap[entityB] = new List<Guid>() { combat.CombatId };
            
            CombatManager.Events.TriggerCombatStartedEvent(combat.CombatId, entityA, entityB, initiator);
            return combat;
        }

        private void OnEntityHealthModified(Guid entityId, float amount, Entities.StatModificationDescriptor descriptor)
        {
            //We only consider damage (we need an entity as the source vs environment)
            if(amount >= 0)
                return;
            
            //Source entity is ourself, no combat!
            if(descriptor.SourceEntity == entityId)
                return;
            
            //Environment damage, no combat!
            if (descriptor.SourceEntity == System.Guid.Empty)
                return;

            Entities.Entity? Entity = CombatManager.Systems.Entities.GetEntity(entityId);
            Entities.Entity? SourceEntity = CombatManager.Systems.Entities.GetEntity(descriptor.SourceEntity);

            // Only damage between two characters counts; other entity types never enter combat.
            if (Entity is not Entities.CharacterEntity || SourceEntity is not Entities.CharacterEntity)
                return;
            
            //Mind that we don't have a concept of factions (yet) so explicitly attacking an entity (for now)
            //will always start combat with it, even if it is a merchant that doesn't expect the attack!
            //The damage still goes through because there's no loyalty/affiliation between entities (which might
            //deserve to be reconsidered)
            StartCombatBetween(Entity.InstanceGuid, SourceEntity.InstanceGuid, SourceEntity.InstanceGuid);
        }
        
        private void OnCharacterUnloaded(Guid guid, string sceneId)
        {
            //When a character is unloaded (i.e: by leaving scene into a scene that it is not spawned in)
            //End all combats involving this character.
            EndCombatInvolving(guid, CombatEndReason.Unloaded);
        }

        private void OnCharacterDestroyed(Entities.CharacterEntity character, string sceneId)
        {
            //When a character is destroyed (i.e: great for dungeons) we should end combats involving this guy.
            EndCombatInvolving(character.InstanceGuid, CombatEndReason.Destroyed);
        }

        private void OnCharacterDeath(Guid entityId, bool isPlayer)
        {
            EndCombatInvolving(entityId, CombatEndReason.Died);
        }
    }
    
    public sealed class TrackedCombat
    {
        public Guid CombatId { get; }
        public Guid EntityA  { get; }
        public Guid EntityB  { get; }
        public Guid Initiator { get; }
        public float StartTime { get; }

        public TrackedCombat(Guid entityA, Guid entityB, Guid initiator)
        {
            CombatId  = Guid.NewGuid();
            EntityA   = entityA;
            EntityB   = entityB;
            Initiator = initiator;
            // Game time when the combat started.
            StartTime = Time.time;
        }
    }
}
