/*
 * Acts as the root component of an entity's hierarchy and relays lifecycle, physics, combat, stat
 * and action notifications to every EntityBehaviour in AllEntityBehaviours. Awake creates the sync
 * monitor and finds the stats component. Start collects the active child behaviours and tells each
 * one whether this is a first spawn, and Update drives the monitor unless throttled. Collisions
 * and triggers are first queued with Systems.Entities.Physics under InstanceGuid and come back
 * through OnEntityCollision and OnEntityTriggerEntered. Destruction has two phases:
 * OnDestroyEntity marks the entity and notifies once, then ReadyToDie is polled until every
 * behaviour agrees.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Unity.Mathematics;
using UnityEngine;

using IXNOREN.Utils;
using IXNOREN.General.Behaviors;
using IXNOREN.Items;
using IXNOREN.Build;
using IXNOREN.World;
using IXNOREN.UI;


namespace IXNOREN.Entities
{
    public class Entity : IXNORENBehaviour
    {
        public string Id;
        public EntityType EntityType;
        public EntitySet Set;
        /// <summary>
        /// EntityDictionary copies this into its metadata when it maps the prefab. Its
        /// GetInMemoryRange falls back to WorldSegmentDistance.Medium only when the id is unknown.
        /// </summary>
        public WorldSegmentDistance InMemoryRange;
        public Guid InstanceGuid;
        /// <summary>
        /// EntityDictionary copies this into IsEntityPersistent when it maps the prefab.
        /// IsPersistent there reports false for unknown ids.
        /// </summary>
        public bool IsPersistent;
        public EntityStats Stats;
        /// <summary>
        /// Optional override for for combat bar display style.
        /// </summary>
        public CombatDisplayStyle CombatBarStyle;
        public SurfaceMaterial SurfaceType;
        public SurfaceHardness SurfaceHardness;
        
        /// <summary>
        /// When this is false, Awake adds a FallSafetyNet component, so it must be set before Awake
        /// runs to take effect.
        /// </summary>
        public bool IsStatic = true;        // Surfaces that will not be moved.
        public bool SurfaceAllowsPassThrough = true;

        /// <summary>
        /// Starts empty, so notifications that arrive before Start reach no behaviour. Start
        /// replaces the whole list with the active child behaviours, and RegisterEntityBehaviour
        /// appends any behaviour that starts later.
        /// </summary>
        protected List<EntityBehaviour> AllEntityBehaviours = new();

        public override bool ShouldThrottle => true;

        public EntitySyncMonitor Monitor { get; private set; }
        /// <summary>
        /// Reads false before Awake has created the Monitor.
        /// </summary>
        public bool RequiresDatabaseSync => Monitor?.RequiresDatabaseSync ?? false;

        /// <summary>
        /// Determines if <see cref="OnEntitySpawned"/> will be called with a parameter of true.
        /// <see cref="OnEntitySpawned"/> is called AFTER Awake and Start, so use this in a conditional check inside Awake and Start.
        /// <see cref="OnEntitySpawned"/> will be called appropriately, this should mainly be used to determine initializing defaults or if the entity was loaded from database.
        /// </summary>
        public bool IsFirstSpawn { get; private set; }
        public bool IsDestroyed { get; private set; }
        
        public float TimeOfDeath { get; protected set; }

        /// <summary>
        /// InstanceGuid is Guid.Empty until a guid is assigned, so this is true early only if the
        /// player id is also empty.
        /// </summary>
        public bool IsPlayer => InstanceGuid == Systems.PlayerData.PlayerId;

        protected virtual void Awake()
        {
            Monitor = new EntitySyncMonitor(this);
            // A Stats reference assigned in the inspector is kept; otherwise the first EntityStats
            // on this object or its children is used. GetComponentInChildren also checks the
            // object itself.
            Stats = Stats != null ? Stats : gameObject.GetComponentInChildren<EntityStats>();

            if (IsStatic == false)
            {
                gameObject.AddComponent<FallSafetyNet>();
            }
        }

        protected virtual void Start()
        {
            AllEntityBehaviours = gameObject.GetComponentsInChildren<EntityBehaviour>(false).ToList();
            
            // The player's transform is not passed to the monitor as a first transform.
            if (IsPlayer == false) { Monitor.SetFirstTransform(transform); }

            EntityBehaviour[] behaviours = gameObject.GetComponentsInChildren<EntityBehaviour>(false);
            if (behaviours == null) { return; }
            // Each active child behaviour receives IsFirstSpawn. InternalSetGuid or OnEntityLoaded
            // must already have set it, or behaviours see the default false.
            foreach (EntityBehaviour behaviour in behaviours)
            {
                behaviour.OnEntitySpawned(IsFirstSpawn);
            }
        }

        protected void Update()
        {
            // ShouldThrottle is true, so monitor updates are skipped on any frame the base class
            // reports as throttled.
            if (IsThrottled()) { return; }

            Monitor.OnUpdate();
        }

        /// <summary>
        /// Duplicates are rejected by reference comparison with a linear scan, so registering the
        /// same behaviour twice has no effect.
        /// </summary>
        public void RegisterEntityBehaviour(EntityBehaviour behaviour)
        {
            foreach (var existingBehaviour in AllEntityBehaviours)
            {
                if (existingBehaviour == behaviour)
                {
                    return;
                }
            }
            AllEntityBehaviours.Add(behaviour);
        }

        public virtual void OnDestroyEntity()
        {
            // Makes destruction idempotent: a repeated call notifies no behaviour a second time.
            if (IsDestroyed) { return; }
            IsDestroyed = true;
            foreach (EntityBehaviour behaviour in AllEntityBehaviours)
            {
                behaviour.OnEntityDestroyed();
            }
        }
        public virtual void OnEntityDeath()
        {
            // Runs the death sequence once. TimeOfDeath is set to Time.time just below, so later
            // calls find it non-zero and do nothing.
            if (MathUtils.IsZero(TimeOfDeath))
            {
                TimeOfDeath = Time.time;

                if (Stats != null) 
                {
                    Stats.LifeState = EntityLifeState.Dying;
                }

                // Non-player entities notify OnEntityDeath and the player notifies OnPlayerDeath;
                // no behaviour gets both.
                if (IsPlayer == false)
                {
                    foreach (EntityBehaviour behaviour in AllEntityBehaviours)
                    {
                        behaviour.OnEntityDeath();
                    }
                }
                else
                {
                    foreach (EntityBehaviour behaviour in AllEntityBehaviours)
                    {
                        behaviour.OnPlayerDeath();
                    }
                }
            }
        }

        /// <summary>
        /// Called when entity should be destroyed, but entire hierarchy after this method returns true is destroyed.
        /// e.g. when panic fleeing the player, need to give more time for physics and animations before actually removing the gameObject.
        /// Only queried when already destroyed.
        /// </summary>
        /// <returns></returns>
        public virtual bool ReadyToDie()
        {
            // Stops at the first behaviour that is not ready and returns false. Stats move from
            // Dying to Dead only when all behaviours report ready, or when the list is empty.
            foreach (EntityBehaviour behaviour in AllEntityBehaviours)
            {
                if (behaviour.ReadyToDie() == false) { return false; }
            }
            if (Stats != null)
            {
                Stats.LifeState = EntityLifeState.Dead;
            }
            
            return true;
        }

        public virtual void OnDestroyChildObject(EntityHitBox destroyHitbox)
        {
            foreach (EntityBehaviour behaviour in AllEntityBehaviours)
            {
                behaviour.OnEntityChildDestroyed(destroyHitbox);
            }
        }

        /// <summary>
        /// Marks the entity as a first spawn; a later OnEntityLoaded can overwrite that. Only
        /// behaviours already in the list get the entity here, and SetEntity ignores a behaviour
        /// that already has one.
        /// </summary>
        public static void InternalSetGuid(Guid guid, Entity entity)
        {
            entity.InstanceGuid = guid;
            entity.IsFirstSpawn = true;
            foreach (EntityBehaviour behaviour in entity.AllEntityBehaviours)
            {
                behaviour.SetEntity(entity);
            }
        }

        protected virtual void OnCollisionEnter(Collision collision)
        {
            // The collision is queued rather than handled here; it comes back later through
            // OnEntityCollision with a magnitude attached.
            Systems.Entities.Physics.EnqueueEntityCollision(InstanceGuid, collision);
        }

        public virtual void OnEntityCollision(Collision collision, CollisionMagnitudeType magnitude)
        {
            foreach (EntityBehaviour behaviour in AllEntityBehaviours)
            {
                behaviour.OnEntityCollision(collision, magnitude);
            }
        }

        public virtual void OnTriggerEnter(Collider other)
        {
            // Queued like collisions; it returns through OnEntityTriggerEntered.
            Systems.Entities.Physics.EnqueueEntityTriggerEnter(InstanceGuid, other); //entity requesting trigger
        }

        public virtual void OnEntityTriggerEntered(Collider trigger)
        {
            foreach (EntityBehaviour behaviour in AllEntityBehaviours)
            {
                behaviour.OnEntityTriggerEntered(trigger);
            }
        }

        /// <summary>
        /// This entity's trigger was entered by another entity.
        /// </summary>
        /// <param name="entity"></param>
        public virtual void OnSelfTriggerEnteredByEntity(Entity entity)
        {
            foreach (EntityBehaviour behaviour in AllEntityBehaviours)
            {
                behaviour.OnSelfTriggerEnteredByEntity(entity);
            }
        }

        public virtual void OnEntityStruck(Entity entity, WeaponItem weapon, Vector3 point, Vector3 normal, EntityHitBox hitbox)
        {
            foreach (EntityBehaviour behaviour in AllEntityBehaviours)
            {
                behaviour.OnEntityStruck(entity, weapon, point, normal, hitbox);
            }
        }

        public virtual void OnEntityStatModified(StatModificationDescriptor modifier, float adjustedAmount)
        {
            foreach (EntityBehaviour behaviour in AllEntityBehaviours)
            {
                behaviour.OnEntityStatModified(modifier, adjustedAmount);
            }
        }

        public virtual bool TriggerEntityAction(EntityActionType actionType, object data = null)
        {
            bool intercepted = false;
            foreach (EntityBehaviour behaviour in AllEntityBehaviours)
            {
                // Every behaviour is called even after one intercepts. The result is true if at
                // least one returned true.
                if(behaviour.OnEntityActionTriggered(actionType, data)) { intercepted = true; }
            }
            return intercepted;
        }

        /// <summary>
        /// Should only be called from Game Manager after entity has been sent for database save process.
        /// </summary>
        public void OnEntityStagedForSync()
        {
            // Clears the flag, so RequiresDatabaseSync reads false until the monitor sets it
            // again.
            Monitor.RequiresDatabaseSync = false;
        }
        public void OnEntityLoaded(bool firstSpawn, string dataJson)
        {
            // Overrides the first-spawn flag set by InternalSetGuid before the monitor applies the
            // saved JSON.
            IsFirstSpawn = firstSpawn;
            Monitor.OnEntityLoad(dataJson);
        }

        public bool IsFacing(Guid otherEntityId)
        {
            // An untracked guid resolves to null, and the overload below returns false for it.
            return IsFacing(Systems.Entities.GlobalEntityTracker.Get(otherEntityId));
        }

        public bool IsFacing(Entity other)
        {
            if(other == null) { return false;}
            return IsFacing(other.transform.position);
        }

        public bool IsFacing(Vector3 position)
        {
            // The threshold of 0.5 accepts targets within 60 degrees of forward. A target straight
            // ahead gives 1 (true) and one directly to the side gives 0 (false). A position equal
            // to this transform's position normalizes to a zero vector, which also gives false.
            Vector3 direction = (position - transform.position).normalized;
            float dotProduct = Vector3.Dot(direction, transform.forward);
            return dotProduct > 0.5f;
        }
    }
}
