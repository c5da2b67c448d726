/*
 * Maps each entity's guid to the id of the scene it spawned in and resolves guids to live entities
 * through that scene's own EntityTracker. The map is filled from EntityEvents spawn and destroy
 * notifications, and the player's guid comes from the player-spawn event.
 * GameManager.Instance.Entities.Events must exist when the constructor runs, because it subscribes
 * there. Lookups return null for unknown guids or missing scenes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using IXNOREN.Utils;
using IXNOREN.World;

namespace IXNOREN.Entities
{
    public sealed class EntityGlobalTracker
    {
        #region PROPERTIES

        /// <summary>
        /// Holds only scene ids, not Entity references; the entity itself is fetched from the scene
        /// on each Get.
        /// </summary>
        private readonly Dictionary<Guid, string> EntitySceneMap = new();
        public Guid PlayerGuid { get; private set; } = Guid.Empty;
        #endregion

        #region METHODS
        public EntityGlobalTracker()
        {
            // Spawns raised before this tracker is constructed are never recorded.
            GameManager.Instance.Entities.Events.EntitySpawnedEvent += OnEntitySpawned;
            GameManager.Instance.Entities.Events.EntityDestroyedEvent += OnEntityDestroyed;
            GameManager.Instance.Entities.Events.PlayerSpawnedEvent += OnPlayerSpawned;
        }

        ~EntityGlobalTracker()
        {
            GameManager.Instance.Entities.Events.EntitySpawnedEvent -= OnEntitySpawned;
            GameManager.Instance.Entities.Events.EntityDestroyedEvent -= OnEntityDestroyed;
            GameManager.Instance.Entities.Events.PlayerSpawnedEvent -= OnPlayerSpawned;
        }

        public Entity Get(Guid entityGuid)
        {
            // Returns null when the guid is unmapped, the scene is not found, or the scene's
            // tracker has no such entity.
            if (EntitySceneMap.TryGetValue(entityGuid, out string sceneId))
            {
                Scene scene = GameManager.Instance.Scenes.GetScene(sceneId);
                if (scene != null)
                {
                    return scene.EntityTracker.Get(entityGuid);
                }
            }
            return null;
        }

        public List<Entity> GetMany(params Guid[] entityGuids)
        {
            // A null params array becomes a null list, which the overload below turns into an
            // empty result.
            return GetMany(entityGuids != null ? entityGuids.ToList() : null);
        }

        public List<Entity> GetMany(List<Guid> entityGuids)
        {
            // Guids that do not resolve are left out, so the result can be shorter than the input
            // and indexes may not line up.
            if (CollectionUtils.IsNullOrEmpty(entityGuids)) { return new List<Entity>(); }
            List<Entity> entities = new List<Entity>(entityGuids.Count);
            foreach (var guid in entityGuids)
            {
                Entity entity = Get(guid);
                if (entity != null)
                {
                    entities.Add(entity);
                }
            }
            return entities;
        }

        public HumanoidEntity GetPlayer()
        {
            // Returns null before any player spawn event, or when the tracked entity is not a
            // HumanoidEntity.
            return Get(PlayerGuid) as HumanoidEntity;
        }
        #endregion

        #region EVENTS
        private void OnEntitySpawned(Entity entity, string sceneId, bool wasLoaded)
        {
            if (entity == null) { return; }
            EntitySceneMap[entity.InstanceGuid] = sceneId;
        }

        private void OnEntityDestroyed(Entity entity, string sceneId)
        {
            if (entity == null) { return; }
            // Removing only on a matching scene id keeps an entity's newer mapping when a stale
            // destroy arrives from another scene.
            if (EntitySceneMap.TryGetValue(entity.InstanceGuid, out string mappedSceneId) && mappedSceneId == sceneId) { EntitySceneMap.Remove(entity.InstanceGuid); }
        }

        private void OnPlayerSpawned(Entity entity, string sceneId)
        {
            if (entity == null) { return; }
            // The guid is recorded even if the entity's scene mapping has not been made yet.
            PlayerGuid = entity.InstanceGuid;
        }

        #endregion
    }
}
