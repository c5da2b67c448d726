using System;
using System.Collections.Generic;
using UnityEngine;
using IXNOREN.Database;
using IXNOREN.Database.Models;
using IXNOREN.Input;
using IXNOREN.Utils;

namespace IXNOREN.Entities
{
    /// <summary>
    /// Manages respawning of the player.
    /// NOTE: Lives on player hierarchy alongside PlayerEntity.
    /// </summary>
    public sealed class PlayerRespawnHandler : IXNORENBehaviour
    {
        private void Start()
        {
            Systems.Entities.Events.CharacterDeathEvent += OnCharacterDeath;
            Systems.Entities.Events.RequestPlayerRespawnEvent += OnRequestPlayerRespawn;
            Systems.Entities.Events.PlayerSpawnedEvent += OnPlayerSpawned;
        }

        private void OnDestroy()
        {
            Systems.Entities.Events.CharacterDeathEvent -= OnCharacterDeath;
            Systems.Entities.Events.RequestPlayerRespawnEvent -= OnRequestPlayerRespawn;
            Systems.Entities.Events.PlayerSpawnedEvent -= OnPlayerSpawned;
        }

        /// <summary>
        /// Only the player's death is handled here; non-player deaths pass straight through.
        /// </summary>
        private void OnCharacterDeath(Guid entityId, bool isPlayer)
        {
            if (!isPlayer)
            {
                return;
            }

            // Screens close and Dead input mode is set before the target lock action is sent with
            // null data.
            UI.GuiManager.Instance.Screens.CloseAll();
            Systems.Input.SetModeActive(InputMode.Dead, true);
            Systems.PlayerData.Player.TriggerEntityAction(EntityActionType.TargetLock, null);
        }

        #region Respawning

        /// <summary>
        /// Respawns the player to the NEAREST respawn point.
        /// </summary>
        private void OnRequestPlayerRespawn()
        {
            // The respawn runs later, when the database command calls back, and not within this
            // event.
            Systems.Database.CommandPool.EnqueueCommand(new Database.GetRespawnPointsCommand
            {
                OnCompletedCallback = OnGetRespawnPointsDone
            });
        }

        private void OnGetRespawnPointsDone(Database.DatabaseCommandBase command)
        {
            List<EntityInstance> spawnPoints = (command as Database.GetRespawnPointsCommand).GetResults();

            Vector3 closest = Vector3.zero;
            float distance = float.MaxValue;
            // Distance is measured with xnz, so two points at different heights but the same spot
            // count as equally near.
            Vector3 playerPosition = Systems.PlayerData.PlayerGo.transform.position.xnz();
            foreach (EntityInstance point in spawnPoints)
            {
                // A point exactly at the old best distance never replaces it, so the first one
                // found wins ties.
                var d = Vector3.Distance(playerPosition, point.Position.xnz());
                if (d < distance)
                {
                    distance = d;
                    // The full position is kept, including height, even though only the flattened
                    // distance was compared.
                    closest = point.Position;
                }
            }

            // With no points the result stays at zero, and a real point sitting at the world
            // origin lands here as well.
            if (MathUtils.IsZero(closest))
            {
                // No valid position found, spawn in the world center
                float centerCoord = Systems.World.WorldDimensions * 0.5f;
                // Example: with WorldDimensions of 1024, the center sample is (512, 512), and the
                // player is put 5 units above the terrain height.
                float height = Systems.World.Terrain.GetHeight((int)centerCoord, (int)centerCoord);
                closest = new Vector3(centerCoord, height + 5f, centerCoord);
            }

            RespawnAt(closest);
        }

        /// <summary>
        /// The position is overridden before the entity's respawn hooks run, and Dead mode ends
        /// before the respawn event fires.
        /// </summary>
        private void RespawnAt(Vector3 position)
        {
            PlayerEntity player = Systems.PlayerData.Player;
            player.Controller.SetPositionOverride(position, true);
            player.OnPlayerRespawn();

            Systems.Input.SetModeActive(InputMode.Dead, false);

            Systems.Entities.Events.TriggerPlayerRespawnEvent();
        }

        private void OnPlayerSpawned(PlayerEntity player, string sceneId)
        {
            // If this is the initial spawn into the game, then create a respawn point here
            if (player.IsFirstSpawn)
            {
                // Only the first spawn makes a point, so later scene spawns do not pile up
                // duplicates. The scene loader places the player after this event, so the point is
                // made a tick later, where the player stands.
                Systems.DelayedActions.Enqueue(() => Systems.Entities.SpawnEntity("Player/RespawnPoint", player.transform.position, player.transform.rotation, Vector3.one, Scene), 1);
            }
        }

        #endregion
    }
}
