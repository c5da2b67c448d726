using System;

using UnityEngine;

using IXNOREN.Utils;
using IXNOREN.Entities;
using IXNOREN.Items;

namespace IXNOREN.Entities
{
    /// <summary>
    /// Base for parts of an entity; every notification hook is a no-op by default so subclasses
    /// override only what they need.
    /// </summary>
    public class EntityBehaviour : IXNORENBehaviour
    {
        public bool IsAttachedToEntity { get; private set; }
        public Entity Entity { get; private set; }
        public CharacterEntity Character => Entity as CharacterEntity;
        public Guid EntityGuid { get; private set; }
        /// <summary>
        /// Finds the nearest Entity up the hierarchy when none was set, then registers with it so
        /// later events reach this part.
        /// </summary>
        protected virtual void Start()
        {
            if (Entity == null)
            {
                Entity entity = gameObject.GetComponentInParent<Entity>();
                if (entity != null)
                {
                    SetEntity(entity);
                    entity.RegisterEntityBehaviour(this);
                }
            }
        }

        /// <summary>
        /// Binds only once and ignores null; EntityGuid is copied at bind time and is not refreshed
        /// if the entity's guid changes later.
        /// </summary>
        public void SetEntity(Entity entity)
        {
            if(Entity != null || entity == null) { return; }
            IsAttachedToEntity = true;
            Entity = entity;
            EntityGuid = Entity.InstanceGuid;
        }

        /// <summary>
        /// Executed after entity is spawned and is ready to send messages to its parts.
        /// </summary>
        /// <param name="firstSpawn">If the entity is spawning for the first time and does not have saved state where it left off.</param>
        public virtual void OnEntitySpawned(bool firstSpawn)
        {
        }

        public virtual void OnEntityDestroyed()
        {

        }

        /// <summary>
        /// Called when entity should be destroyed, but entire hierarchy after this method returns true is destroyed.
        /// e.g. when panic fleeing the player, need to give more time for physics and animations before actually removing the gameObject.
        /// Only queried when already destroyed.
        /// </summary>
        /// <returns></returns>
        public virtual bool ReadyToDie()
        {
            return true;
        }

        public virtual void OnEntityChildDestroyed(EntityHitBox destroyHitbox)
        {

        }

        public virtual void OnEntityCollision(Collision collision, CollisionMagnitudeType magnitude)
        {

        }

        public virtual void OnEntityTriggerEntered(Collider trigger)
        {

        }

        public virtual void OnSelfTriggerEnteredByEntity(Entity entity)
        {

        }

        public virtual void OnEntityStruck(Entity entity, WeaponItem weapon, Vector3 point, Vector3 normal, EntityHitBox hitbox)
        {
            
        }

        /// <summary>
        /// Returning true marks the action as intercepted for Entity.TriggerEntityAction.
        /// </summary>
        public virtual bool OnEntityActionTriggered(EntityActionType actionType, object data)
        {
            return false;
        }
        public virtual void OnEntityStatModified(StatModificationDescriptor modifier, float adjustedAmount)
        {

        }

        public virtual void OnEntityDeath()
        {

        }

        public virtual void OnPlayerDeath()
        {

        }

        public virtual void OnPlayerRespawn()
        {

        }
    }
}
