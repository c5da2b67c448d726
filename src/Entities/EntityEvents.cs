/*
 * Provides one hub of C# events for entity spawning, segment loading, stats, combat, collisions,
 * vehicles, death and footsteps. Each event has a matching public Trigger method that raises it
 * with a null-conditional invoke, so raising an event with no subscribers does nothing. Handlers
 * run synchronously, in the order they subscribed, on the caller's thread. An exception in one
 * handler keeps the handlers after it from running. EntityGlobalTracker subscribes to the spawn,
 * destroy and player-spawn events to keep its guid-to-scene map current.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using IXNOREN.Entities;
using IXNOREN.Entities.Vehicles;
using IXNOREN.World;
using IXNOREN.Utils;

namespace IXNOREN.Entities
{
    public sealed class EntityEvents
    {
        #region EVENTS
        #region Entity Spawn/Destroy/Load/Unload
        /// <summary>
        /// wasLoaded tells subscribers whether the entity came from saved data or was newly
        /// created. EntityGlobalTracker maps the entity's guid to sceneId here and overwrites any
        /// earlier scene for that guid.
        /// </summary>
        public delegate void OnEntitySpawned(Entity entity, string sceneId, bool wasLoaded);
        public event OnEntitySpawned EntitySpawnedEvent;
        public void TriggerEntitySpawnedEvent(Entity entity, string sceneId, bool wasLoaded)
        {
            EntitySpawnedEvent?.Invoke(entity, sceneId, wasLoaded);
        }

        /// <summary>
        /// EntityGlobalTracker removes its mapping only when sceneId matches the scene it recorded.
        /// A destroy reported for another scene leaves the entry in place.
        /// </summary>
        public delegate void OnEntityDestroyed(Entity entity, string sceneId);
        public event OnEntityDestroyed EntityDestroyedEvent;
        public void TriggerEntityDestroyedEvent(Entity entity, string sceneId)
        {
            EntityDestroyedEvent?.Invoke(entity, sceneId);
        }

        /// <summary>
        /// Separate from EntityDestroyedEvent: raising one does not raise the other, so a caller
        /// that wants both must trigger both.
        /// </summary>
        public delegate void OnCharacterDestroyed(CharacterEntity character, string sceneId);
        public event OnCharacterDestroyed CharacterDestroyedEvent;
        public void TriggerCharacterDestroyedEvent(CharacterEntity character, string sceneId)
        {
            CharacterDestroyedEvent?.Invoke(character, sceneId);
        }

        /// <summary>
        /// Unload passes only the guid and scene id. Subscribers that need the object must resolve
        /// it themselves, and EntityGlobalTracker does not listen to this event.
        /// </summary>
        public delegate void OnEntityUnloaded(Guid guid, string sceneId);
        public event OnEntityUnloaded EntityUnloadedEvent;
        public void TriggerEntityUnloadedEvent(Guid guid, string sceneId)
        {
            EntityUnloadedEvent?.Invoke(guid, sceneId);
        }

        public delegate void OnCharacterUnloaded(Guid guid, string sceneId);
        public event OnCharacterUnloaded CharacterUnloadedEvent;
        public void TriggerCharacterUnloadedEvent(Guid guid, string sceneId)
        {
            CharacterUnloadedEvent?.Invoke(guid, sceneId);
        }

        /// <summary>
        /// EntityGlobalTracker records the player's guid from this event. GetPlayer returns null
        /// until it has been raised.
        /// </summary>
        public delegate void OnPlayerSpawned(PlayerEntity player, string sceneId);
        public event OnPlayerSpawned PlayerSpawnedEvent;
        public void TriggerPlayerSpawnedEvent(PlayerEntity player, string sceneId)
        {
            PlayerSpawnedEvent?.Invoke(player, sceneId);
        }

        /// <summary>
        /// Carries both world positions, so subscribers can tell how far the player moved without
        /// tracking the previous position.
        /// </summary>
        public delegate void OnPlayerTeleported(HumanoidEntity player, Vector3 from, Vector3 to);
        public event OnPlayerTeleported PlayerTeleportedEvent;
        public void TriggerPlayerTeleportedEvent(HumanoidEntity player, Vector3 from, Vector3 to)
        {
            PlayerTeleportedEvent?.Invoke(player, from, to);
        }
        /// <summary>
        /// Only the target's guid is passed; resolve it through EntityGlobalTracker.Get to reach
        /// the entity.
        /// </summary>
        public delegate void OnPlayerTargetLock(Guid targetEntityId);
        public event OnPlayerTargetLock PlayerTargetLockEvent;
        public void TriggerPlayerTargetLockEvent(Guid targetEntityId)
        {
            PlayerTargetLockEvent?.Invoke(targetEntityId);
        }


        /// <summary>
        /// The segment list is passed by reference, so every subscriber receives the same instance.
        /// A handler that changes the list alters what later handlers see.
        /// </summary>
        public delegate void OnSegmentEntitiesActivated(WorldSegmentDistance distance, List<(int x, int y)> segments);
        public event OnSegmentEntitiesActivated SegmentEntitiesActivatedEvent;
        public void TriggerSegmentEntitiesActivatedEvent(WorldSegmentDistance distance, List<(int x, int y)> segments)
        {
            SegmentEntitiesActivatedEvent?.Invoke(distance, segments);
        }

        /// <summary>
        /// Carries the same distance and segment list shape as activation, so one handler signature
        /// can serve both.
        /// </summary>
        public delegate void OnSegmentEntitiesDeactivated(WorldSegmentDistance distance, List<(int x, int y)> segments);
        public event OnSegmentEntitiesDeactivated SegmentEntitiesDeactivatedEvent;
        public void TriggerSegmentEntitiesDeactivatedEvent(WorldSegmentDistance distance, List<(int x, int y)> segments)
        {
            SegmentEntitiesDeactivatedEvent?.Invoke(distance, segments);
        }

        /// <summary>
        /// The third segment event, alongside activation and deactivation. Raising it raises
        /// neither of the other two.
        /// </summary>
        public delegate void OnSegmentEntitiesUnloaded(WorldSegmentDistance distance, List<(int x, int y)> segments);
        public event OnSegmentEntitiesUnloaded SegmentEntitiesUnloadedEvent;
        public void TriggerSegmentEntitiesUnloadedEvent(WorldSegmentDistance distance, List<(int x, int y)> segments)
        {
            SegmentEntitiesUnloadedEvent?.Invoke(distance, segments);
        }
        #endregion
        #region Entity Stat Event
        /// <summary>
        /// Only the guid is passed; subscribers look up the entity or stats themselves.
        /// </summary>
        public delegate void OnEntityStatsLoaded(Guid entityId);
        public event OnEntityStatsLoaded EntityStatsLoadedEvent;
        public void TriggerEntityStatsLoadedEvent(Guid entityId)
        {
            EntityStatsLoadedEvent?.Invoke(entityId);
        }

        /// <summary>
        /// Identifies the stat by StatType and amount, with no modification descriptor. Health
        /// changes have their own event below that carries the descriptor.
        /// </summary>
        public delegate void GlobalOnEntityStatModified(Guid entityId, StatType stat, float amount);
        public event GlobalOnEntityStatModified GlobalEntityStatModifiedEvent;
        public void TriggerGlobalEntityStatModifiedEvent(Guid entityId, StatType stat, float amount)
        {
            GlobalEntityStatModifiedEvent?.Invoke(entityId, stat, amount);
        }

        public delegate void OnEntityHealthModified(Guid entityId, float amount, StatModificationDescriptor descriptor);
        public event OnEntityHealthModified EntityHealthModifiedEvent;
        public void TriggerEntityHealthModifiedEvent(Guid entityId, float amount, StatModificationDescriptor descriptor)
        {
            EntityHealthModifiedEvent?.Invoke(entityId, amount, descriptor);
        }

        #endregion
        #region Entity Combat Events
        public delegate void OnEntityAttackBegin(Guid entityId);
        public event OnEntityAttackBegin EntityAttackBeginEvent;
        public void TriggerEntityAttackBeginEvent(Guid entityId)
        {
            EntityAttackBeginEvent?.Invoke(entityId);
        }
        public delegate void OnEntityAttackEnd(Guid entityId);
        public event OnEntityAttackEnd EntityAttackEndEvent;
        public void TriggerEntityAttackEndEvent(Guid entityId)
        {
            EntityAttackEndEvent?.Invoke(entityId);
        }

        /// <summary>
        /// Identifies striker and weapon by guid, whereas Entity.OnEntityStruck passes the objects
        /// themselves. Subscribers here have to resolve the guids.
        /// </summary>
        public delegate void OnEntityStruck(Guid struckEntityId, Guid strikerEntityId, Guid weaponId, Vector3 point, Vector3 normal, EntityHitBox hitbox);
        public event OnEntityStruck EntityStruckEvent;
        public void TriggerEntityStruckEvent(Guid struckEntityId, Guid strikerEntityId, Guid weaponId, Vector3 point, Vector3 normal, EntityHitBox hitbox)
        {
            EntityStruckEvent?.Invoke(struckEntityId, strikerEntityId, weaponId, point, normal, hitbox);
        }

        /// <summary>
        /// A single event for both directions: isArmed tells arming from disarming.
        /// </summary>
        public delegate void OnEntityArmed(Guid entityId, bool isArmed);
        public event OnEntityArmed EntityArmedEvent;
        public void TriggerEntityArmedEvent(Guid entityId, bool isArmed)
        {
            EntityArmedEvent?.Invoke(entityId, isArmed);
        }
        #endregion

        #region Collision Events
        /// <summary>
        /// The tick lets subscribers order or group collisions reported in the same step.
        /// </summary>
        public delegate void OnEntityCollided(Guid entityId, CollisionMagnitudeType magnitude, Collision with, long tick);
        public event OnEntityCollided EntityCollidedEvent;
        public void TriggerEntityCollidedEvent(Guid entityId, CollisionMagnitudeType magnitude, Collision with, long tick)
        {
            EntityCollidedEvent?.Invoke(entityId, magnitude, with, tick);
        }
        public delegate void OnEntityTriggerEntered(Guid entityId, Collider trigger, long tick);
        public event OnEntityTriggerEntered EntityTriggerEnteredEvent;
        public void TriggerEntityTriggerEnteredEvent(Guid entityId, Collider trigger, long tick)
        {
            EntityTriggerEnteredEvent?.Invoke(entityId, trigger, tick);
        }

        #endregion

        #region Character Events
        public delegate void OnCharacterLanded(Guid entityId, Vector3 positionWS, float fallTime, float fallDistance);
        public event OnCharacterLanded CharacterLandedEvent;
        public void TriggerCharacterLandedEvent(Guid entityId, Vector3 positionWS, float fallTime, float fallDistance)
        {
            CharacterLandedEvent?.Invoke(entityId, positionWS, fallTime, fallDistance);
        }

        public delegate void OnEntityEnteredVehicle(VehicleController vehicle, Entity entity, bool isPlayer);
        public event OnEntityEnteredVehicle EntityEnteredVehicleEvent;
        public void TriggerEntityEnteredVehicleEvent(VehicleController vehicle, Entity entity, bool isPlayer)
        {
            EntityEnteredVehicleEvent?.Invoke(vehicle, entity, isPlayer);
        }

        public delegate void OnEntityExitedVehicle(VehicleController vehicle, Entity entity, bool isPlayer);
        public event OnEntityExitedVehicle EntityExitedVehicleEvent;
        public void TriggerEntityExitedVehicleEvent(VehicleController vehicle, Entity entity, bool isPlayer)
        {
            EntityExitedVehicleEvent?.Invoke(vehicle, entity, isPlayer);
        }
        #endregion
        #region Player Events - Spawn, Death & Respawn 
        /// <summary>
        /// Covers player and non-player deaths; isPlayer tells them apart.
        /// </summary>
        public delegate void OnCharacterDeath(Guid entityId, bool isPlayer);
        public event OnCharacterDeath CharacterDeathEvent;
        public void TriggerCharacterDeathEvent(Guid entityId, bool isPlayer)
        {
            CharacterDeathEvent?.Invoke(entityId, isPlayer);
        }

        /// <summary>
        /// A request event with no arguments, separate from PlayerRespawnEvent. Raising the request
        /// does not raise the respawn.
        /// </summary>
        public delegate void OnRequestPlayerRespawn();
        public event OnRequestPlayerRespawn RequestPlayerRespawnEvent;
        public void TriggerRequestPlayerRespawnEvent()
        {
            RequestPlayerRespawnEvent?.Invoke();
        }

        public delegate void OnPlayerRespawn();
        public event OnPlayerRespawn PlayerRespawnEvent;
        public void TriggerPlayerRespawnEvent()
        {
            PlayerRespawnEvent?.Invoke();
        }
        #endregion
        #region Footstep Events
        /// <summary>
        /// Carries the surface material and underwater flag so subscribers can choose footstep
        /// effects without querying the world.
        /// </summary>
        public delegate void OnCharacterFootstep(Guid entityId, Vector3 positionWS, SurfaceMaterial surface, bool isUnderwater);
        public event OnCharacterFootstep CharacterFootstepEvent;
        public void TriggerCharacterFootstepEvent(Guid entityId, Vector3 positionWS, SurfaceMaterial surface, bool isUnderwater)
        {
            CharacterFootstepEvent?.Invoke(entityId, positionWS, surface, isUnderwater);
        }
        #endregion
        #endregion
    }
}
