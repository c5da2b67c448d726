/*
 * Links a portal stone to the nearest other instance with the same entity id and teleports the
 * player next to it. Start queues a database query for those instances in this scene, and Update
 * polls it until it has run. The closest other instance then sets the target position and the zone
 * name shown on hover. Until a target is found the stone reports itself as not interactable.
 */
using System.Collections.Generic;
using Sirenix.Serialization;
using UnityEngine;
using IXNOREN.Database;
using IXNOREN.Database.Models;
using IXNOREN.Interactables;
using IXNOREN.Utils;
using IXNOREN.World;

namespace IXNOREN.Entities
{
    public sealed class PortalStone : EntityBehaviour, IInteractable
    {
        /// <summary>
        /// Non-null only while the query is pending; cleared once results are read, so polling
        /// stops.
        /// </summary>
        private GetEntitiesCommand EntityDatabaseCommand;

        private Vector3? NearestPortalStonePosition;
        private string NearestPortalStoneZone;

        protected override void Start()
        {
            base.Start();

            EntityDatabaseCommand = new GetEntitiesCommand(Entity.Id, Scene.Id);
            Systems.Database.CommandPool.EnqueueCommand(EntityDatabaseCommand);
        }

        private void Update()
        {
            WaitForDatabaseCommand();
        }

        private void WaitForDatabaseCommand()
        {
            if (EntityDatabaseCommand == null)
            {
                return;
            }
            if (EntityDatabaseCommand.HasRun)
            {
                SetLinkedPortalStone(EntityDatabaseCommand.GetResults());
                EntityDatabaseCommand = null;
            }
        }

        private void SetLinkedPortalStone(List<EntityInstance> allPortalStones)
        {
            // Null results leave the stone unlinked and never interactable. Its own instance is
            // skipped by guid, and when no other stone exists nothing is set.
            if (allPortalStones == null)
            {
                return;
            }
            EntityInstance closestStone = null;
            float closestDist = float.MaxValue;
            foreach (EntityInstance stone in allPortalStones)
            {
                if (stone.guid == Entity.InstanceGuid)
                {
                    continue;
                }

                float distance = Vector3.Distance(transform.position, stone.Position);
                if (distance < closestDist)
                {
                    closestStone = stone;
                    closestDist = distance;
                }
            }
            
            if (closestStone != null)
            {
                NearestPortalStonePosition = closestStone.Position;
                // Zone is looked up at truncated x and z; a missing zone yields Unknown.
                NearestPortalStoneZone = Scene.World.ZoneMap.GetZoneAt((int)closestStone.Position.x, (int)closestStone.Position.z)?.Id ?? "Unknown";
            }
        }

        #region Interactable

        public bool AllowProximityInteraction()
        {
            return false;
        }

        public string GetHoverText()
        {
            return NearestPortalStoneZone;
        }

        public Color GetOutlineColor()
        {
            return Color.white;
        }

        public bool IsInteractable()
        {
            // Becomes true once a nearest stone has been found.
            return NearestPortalStonePosition != null;
        }

        public bool OnInteract(Entity who, bool isPlayer)
        {
            if (!isPlayer)
            {
                return false;
            }
            // Lands 3 units toward -z of the target, 1 above the terrain sampled at truncated
            // coordinates. For example, target (100.7, 20, 50.2) gives x 100.7 and z 47.2, with
            // height read at (100, 47).
            Vector3 newPosition = NearestPortalStonePosition.Value;
            newPosition.z -= 3f;
            newPosition.y = Scene.World.Terrain.GetHeight((int)newPosition.x, (int)newPosition.z) + 1;
            Systems.PlayerData.PlayerController.SetPositionOverride(newPosition, true);

            return true;
        }

        public void OnInteractHoverEnter()
        {
            // Do Nothing
        }

        public void OnInteractHoverExit()
        {
            // Do Nothing
        }

        public void OnInteractProximityEnter()
        {
            // Do Nothing
        }

        public void OnInteractProximityExit()
        {
            // Do Nothing
        }
        #endregion Interactable
    }
}
