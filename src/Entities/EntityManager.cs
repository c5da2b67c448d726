/*
 * Central entity system for the game. It creates the entity helpers at boot, spawns new entities
 * and inserts their database rows, loads persisted entities, deactivates or unloads them to match
 * segment state, and destroys them. Spawn and load raise the spawned events that the per-scene
 * trackers use to register entities by their guid. Deaths are deferred: TriggerEntityDeath records
 * the entity, and each Update destroys those whose ReadyToDie returns true. Update also assigns
 * dictionary mappings whenever the dictionary reports LoadingComplete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using IXNOREN.Build;
using IXNOREN.Database;
using IXNOREN.Database.Models;
using IXNOREN.Utils;
using IXNOREN.World;
using Random = UnityEngine.Random;

namespace IXNOREN.Entities
{
    public sealed class EntityManager : IXNORENBehaviour, ISystemManager
    {
        #region Properties

        /// <summary>
        /// False until Initialize has created the dictionary, and afterwards whatever the
        /// dictionary's Ready flag says.
        /// </summary>
        public bool IsReady => EntityDictionary?.Ready ?? false;
        public EntityEvents Events { get; private set; }
        public EntityGlobalTracker GlobalEntityTracker { get; private set; }
        public EntityDictionary EntityDictionary { get; private set; }
        public EntityPhysics Physics { get; private set; }
        public GlobalEntityEffects GlobalEntityEffects { get; private set; }
        private PlayerRespawnHandler PlayerRespawn { get; set; }

        // EntityId, (destroy delay, entity)
        private Dictionary<Guid, (int, Entity)> DyingEntities = new Dictionary<Guid, (int, Entity)>();

        #endregion Properties

        #region System Boot

        /// <summary>
        /// Creates the event hub and trackers before anything can spawn. Its result is only whether
        /// the dictionary populated; PostInitialize must be called afterwards to set up the global
        /// effects.
        /// </summary>
        public bool Initialize()
        {
            Events = new EntityEvents();
            GlobalEntityTracker = new EntityGlobalTracker();
            EntityDictionary = new EntityDictionary();
            Physics = gameObject.GetFromChildrenOrAddComponent<EntityPhysics>();
            GlobalEntityEffects = gameObject.GetFromChildrenOrAddComponent<GlobalEntityEffects>();
            PlayerRespawn = gameObject.GetFromChildrenOrAddComponent<PlayerRespawnHandler>();

            return EntityDictionary.Populate();
        }

        public void PostInitialize()
        {
            GlobalEntityEffects.Setup();
        }

        public bool Shutdown()
        {
            EntityDictionary.UnloadAll();
            return true;
        }

        #endregion System Boot

        #region System Updates

        /// <summary>
        /// Guards frames that run before Initialize. AssignMappings is called on every frame in
        /// which Status reports LoadingComplete.
        /// </summary>
        private void Update()
        {
            if (EntityDictionary == null)
                return;

            if (EntityDictionary.Status == ResourceMapStatus.LoadingComplete)
                EntityDictionary.AssignMappings();

            DestroyDyingEntities();
        }

        #endregion System Updates

        #region Spawning

        /// <summary>
        /// Spawns at the origin with identity rotation and unit scale; a null sceneId means the
        /// main scene.
        /// </summary>
        public Entity SpawnEntity(string entityId, string sceneId = null)
        {
            return SpawnEntity(entityId, new Vector3(0, 0, 0), Quaternion.identity, new Vector3(1, 1, 1), sceneId);
        }

        public Entity SpawnEntity(string entityId, Vector3 position, Quaternion rotation, Vector3 scale, string sceneId = null)
        {
            Scene scene = sceneId == null ? Systems.Scenes.Main : Systems.Scenes.GetScene(sceneId);
            return SpawnEntity(entityId, position, rotation, scale, scene);
        }

        /// <summary>
        /// The steps run in this order: instantiate the prefab, apply the transform, convert a
        /// buildable descriptor, assign a fresh guid, raise events, then queue the insert. The guid
        /// must be set before the spawned event, because the scene tracker keys entities by
        /// InstanceGuid. It returns null, with an error logged, for an unknown entity id.
        /// </summary>
        public Entity SpawnEntity(string entityId, Vector3 position, Quaternion rotation, Vector3 scale, Scene scene)
        {
            // Create the instance.
            GameObject entity = EntityDictionary.Instantiate(entityId);
            if (entity == null)
            {
                Logger.Error($"Failed to spawn entity '{entityId}', not found.");
                return null;
            }

            // Apply transform parameters.
            entity.transform.position = position;
            entity.transform.rotation = rotation;
            entity.transform.localScale = scale;

            Entity entityComponent = entity.GetComponent<Entity>();
            HandleBuildableEntity(entityComponent);
            Entity.InternalSetGuid(Guid.NewGuid(), entityComponent);

            // Handle events.
            bool isPlayer = string.Equals(entityComponent.gameObject.tag, "Player");
            // Passes false for wasLoaded; LoadEntity passes true for entities restored from the
            // database.
            Events.TriggerEntitySpawnedEvent(entityComponent, scene.Id, false);
            // The player event fires only when no player exists yet; a second object tagged Player
            // gets only a warning.
            if (isPlayer)
            {
                if (Systems.PlayerData.Player == null)
                    Events.TriggerPlayerSpawnedEvent(entityComponent as PlayerEntity, scene.Id);
                else
                    Logger.Warning("Spawned entity '" + entityId + "' which is marked with the GameObject Tag " +
                                     "'Player' when the player has already been instantiated.");
            }

            // Database insert.
            Systems.Database.CommandPool.EnqueueCommand(new InsertEntityInstanceCommand(entityId, scene, entityComponent.InstanceGuid,
                entityComponent.InMemoryRange, position, rotation, scale, entityComponent.IsPersistent));

            return entityComponent;
        }

        /// <summary>
        /// Replaces the BuildableDescriptor with a BuildableReference that copies its fields.
        /// SpawnsOnDestruction is false when the list is null or empty, because a null Count
        /// compared with &gt; 0 is false.
        /// </summary>
        private void HandleBuildableEntity(Entity entity)
        {
            BuildableDescriptor descriptor = entity.gameObject.GetComponent<BuildableDescriptor>();
            if (descriptor != null)
            {
                BuildableReference reference =
                    entity.gameObject.AddComponent<BuildableReference>();
                reference.BuildType = descriptor.BuildType;
                reference.BuildSet = descriptor.Set;
                reference.DecorType = descriptor.DecorType;
                reference.SpawnsOnDestruction = descriptor.SpawnsOnDestruction?.Count > 0;
                Destroy(descriptor);
            }
        }

        /// <summary>
        /// Creates no GameObjects; it only fills in the derived fields on each request and queues
        /// one bulk database insert. Empty or null request lists are ignored, and a null scene
        /// falls back to the main scene.
        /// </summary>
        public void BulkSpawnEntity(List<SpawnEntityRequest> spawnRequests, Scene scene)
        {
            if (spawnRequests == null || spawnRequests.Count == 0)
                return;

            scene = scene ?? Systems.Scenes.Main;
            if (scene == null)
                return;

            // Integer division. For example, dimensions 1024 with 8 terrains gives 128; a position
            // x of 300 gives 2.34, which truncates to segment 2. A negative x clamps to 0 and an x
            // of 2000 clamps to 7.
            int SegmentSize = scene.World.WorldDimensions / scene.World.TerrainsPerDimensions;

            foreach (SpawnEntityRequest request in spawnRequests)
            {
                request.InMemoryRange = EntityDictionary.GetInMemoryRange(request.EntityId);
                // Keeps a caller-supplied guid and generates one only when it is Guid.Empty.
                request.Guid = request.Guid == Guid.Empty ? Guid.NewGuid() : request.Guid;
                request.SegmentIndexX =
                    (int)Math.Clamp(request.Position.x / SegmentSize, 0, scene.World.TerrainsPerDimensions - 1);
                request.SegmentIndexZ =
                    (int)Math.Clamp(request.Position.z / SegmentSize, 0, scene.World.TerrainsPerDimensions - 1);
            }

            Systems.Database.CommandPool.EnqueueCommand(new BulkInsertEntityInstanceCommand(spawnRequests, scene.Id));
        }

        #endregion Spawning

        #region Destroying

        public bool DestroyEntity(Guid entityInstanceId, string sceneId = null)
        {
            Scene scene = sceneId == null ? Systems.Scenes.Main : Systems.Scenes.GetScene(sceneId);
            return DestroyEntity(entityInstanceId, scene);
        }

        /// <summary>
        /// Returns false when the scene is null or does not track the guid. For a player it returns
        /// true but does nothing. Otherwise it runs the entity's destroy hook, raises the destroyed
        /// events and queues the database delete at once. Only the GameObject removal waits for
        /// goDestroyDelay when that value is non-zero.
        /// </summary>
        public bool DestroyEntity(Guid entityInstanceId, Scene scene, int goDestroyDelay = 0)
        {
            Entity entity = scene?.EntityTracker.Get(entityInstanceId);
            if (entity == null)
                return false;

            if (entity.IsPlayer)
                return true;

            entity.OnDestroyEntity();
            Events.TriggerEntityDestroyedEvent(entity, scene.Id);
            if (entity is CharacterEntity character)
                Events.TriggerCharacterDestroyedEvent(character, scene.Id);
            Systems.Database.CommandPool.EnqueueCommand(new DeleteEntityInstanceCommand(entity.InstanceGuid));

            if (goDestroyDelay == 0)
            {
                Destroy(entity.gameObject);
            }
            else
            {
                Systems.DelayedActions.Enqueue(() =>
                {
                    Destroy(entity.gameObject);
                }, goDestroyDelay);
            }

            return true;
        }

        #endregion Destroying

        #region Loading / Unloading / Deactivaing

        /// <summary>
        /// Instantiates an Entity GameObject from the database that has previously existed.
        /// </summary>
        public Entity LoadEntity(Guid guid, string entityId, Vector3 position, Quaternion rotation,
            Vector3 scale, string dataJson, bool prevSpawned, Scene scene)
        {
            // Check if it's already loaded if the entity with the guid is already loaded.
            Entity entity = scene.EntityTracker.Get(guid);
            // An entity already tracked (for example one that was deactivated) is only reactivated
            // and returned, with no spawned event raised again.
            if (entity != null)
            {
                entity.gameObject.SetActive(true);
                return entity;
            }

            // Create the instance.
            GameObject entityInstance = EntityDictionary.Instantiate(entityId);
            // An unknown entity id returns null without logging, unlike SpawnEntity.
            if (entityInstance == null)
                return null;

            // Apply transform parameters.
            entityInstance.transform.position = position;
            entityInstance.transform.rotation = rotation;
            entityInstance.transform.localScale = scale;

            // Handle tracking / load.
            entity = entityInstance.GetComponent<Entity>();
            Entity.InternalSetGuid(guid, entity);
            // The first argument is true when the record was never spawned before; the JSON
            // restores the synced data.
            entity.OnEntityLoaded(!prevSpawned, dataJson);

            // Handle events.
            bool isPlayer = string.Equals(entity.gameObject.tag, "Player");
            Events.TriggerEntitySpawnedEvent(entity, scene.Id, true);
            // Unlike SpawnEntity, this does not check whether a player already exists before
            // raising the player event.
            if (isPlayer)
                Events.TriggerPlayerSpawnedEvent(entity as PlayerEntity, scene.Id);

            return entity;
        }

        /// <summary>
        /// Unloads the entity if its in-memory range matches the given distance.
        /// </summary>
        public void UnloadEntity(Guid guid, Scene scene, WorldSegmentDistance distance)
        {
            // Unknown guids are ignored, and entities whose range differs from the given distance
            // are left for that distance's own pass.
            Entity entity = scene.EntityTracker.Get(guid);
            if (entity != null)
            {
                if (entity.InMemoryRange != distance)
                    return;
                UnloadEntity(entity);
            }
        }

        public void UnloadEntity(Guid guid, Scene scene)
        {
            Entity entity = scene.EntityTracker.Get(guid);
            UnloadEntity(entity);
        }

        /// <summary>
        /// The player is never unloaded. Unloading raises unloaded events rather than destroyed
        /// events and queues no database delete, so the record remains for a later LoadEntity.
        /// </summary>
        public void UnloadEntity(Entity entity)
        {
            if (entity == null || entity == Systems.PlayerData.Player)
                return;

            Events.TriggerEntityUnloadedEvent(entity.InstanceGuid, entity.Scene.Id);
            if (entity is CharacterEntity)
                Events.TriggerCharacterUnloadedEvent(entity.InstanceGuid, entity.Scene.Id);
            Destroy(entity.gameObject);
        }

        public void DeactivateEntity(Guid guid, Scene scene, WorldSegmentDistance distance)
        {
            Entity entity = scene.EntityTracker.Get(guid);
            if (entity != null)
            {
                if (entity.InMemoryRange != distance)
                    return;
                DeactivateEntity(entity);
            }
        }

        public void DeactivateEntity(Guid guid, Scene scene)
        {
            Entity entity = scene.EntityTracker.Get(guid);
            DeactivateEntity(entity);
        }

        /// <summary>
        /// The player is never deactivated; other entities stay tracked, only with their GameObject
        /// inactive.
        /// </summary>
        public void DeactivateEntity(Entity entity)
        {
            if (entity == null || entity == Systems.PlayerData.Player)
                return;
            entity.gameObject.SetActive(false);
        }

        /// <summary>
        /// Looks up the state at the entity's x/z position in the segment tracker that matches its
        /// own InMemoryRange, using this component's Scene. InMemory reactivates the entity,
        /// Deactivated hides it and Unloaded destroys it. The state is returned, and a null entity
        /// yields Unloaded.
        /// </summary>
        public WorldSegmentState SyncEntityWithSegmentState(Entity entity)
        {
            if (entity == null)
                return WorldSegmentState.Unloaded;

            WorldSegmentState state = Scene.World.SegmentTracker
                .Get(entity.InMemoryRange)
                .GetSegmentState(entity.gameObject.transform.position.x, entity.gameObject.transform.position.z);
            switch (state)
            {
                case WorldSegmentState.InMemory: entity.gameObject.SetActive(true); break;

                case WorldSegmentState.Deactivated: DeactivateEntity(entity); break;
                case WorldSegmentState.Unloaded: UnloadEntity(entity); break;
            }

            return state;
        }

        #endregion Loading / Unloading / Deactivaing

        #region Getters

        public Entity GetEntity(Guid guid)
        {
            // Looks in the global tracker, not a single scene's tracker.
            return GlobalEntityTracker.Get(guid);
        }


        #endregion Getters

        #region Death

        public void TriggerEntityDeath(Guid entityId)
        {
            Entity entity = GetEntity(entityId);
            TriggerEntityDeath(entity);
        }

        /// <summary>
        /// Repeat calls while an entity is still pending are ignored, so OnEntityDeath and the
        /// death event each fire once. The delay is stored and applied when the entity is finally
        /// destroyed.
        /// </summary>
        public void TriggerEntityDeath(Entity entity, int goDestroyDelay = 0)
        {
            if (entity == null)
                return;

            if (DyingEntities.ContainsKey(entity.InstanceGuid))
                return;

            entity.OnEntityDeath();
            DyingEntities[entity.InstanceGuid] = (goDestroyDelay, entity);

            // Raise events.
            if (entity is CharacterEntity)
                Events.TriggerCharacterDeathEvent(entity.InstanceGuid, entity.IsPlayer);
        }

        private void DestroyDyingEntities()
        {
            if (DyingEntities.Count == 0)
                return;

            // ToList takes a snapshot because DestroyDyingEntity removes entries from the
            // dictionary, which would break a live enumeration.
            foreach ((int goDestroyDelay, Entity entity) in DyingEntities.Values.ToList())
                DestroyDyingEntity(entity, goDestroyDelay);
        }

        /// <summary>
        /// The entity stays pending until ReadyToDie returns true. The entry is then removed even
        /// for a player, whom DestroyEntity leaves in place.
        /// </summary>
        private void DestroyDyingEntity(Entity entity, int destroyDelay)
        {
            if (!entity.ReadyToDie())
                return;

            DestroyEntity(entity.InstanceGuid, entity.Scene, destroyDelay);
            DyingEntities.Remove(entity.InstanceGuid);
        }

        #endregion Death
    }
}
