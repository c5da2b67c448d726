/*
 * Stands in the world for the item given by ItemId and turns into a real item when anything
 * interacts with it. Start caches the item descriptor for the hover text. OnInteract spawns the
 * item for the interactor, destroys this entity and raises the picked-up event, and it accepts
 * players and non-players alike.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
using IXNOREN.Entities;
using IXNOREN.Interactables;
using IXNOREN.Items;
using IXNOREN.Utils;

namespace IXNOREN.Entities
{
    public sealed class InteractableItemProxy : EntityBehaviour, IInteractable
    {
        [ValueDropdown("AllItemIds")]
        public string ItemId;

        private ItemDescriptor Descriptor;

        protected override void Start()
        {
            base.Start();
            // If the lookup returns null, GetHoverText shows ERROR.
            Descriptor = Systems.Items.ItemDictionary.GetDescriptor(ItemId);
        }

        #region Odin
        private static List<string> AllItemIds => EditorAddressableList.ItemIds;
        private static bool ItemIdsNotLoaded => AllItemIds.Count == 0;
        #endregion Odin

        #region Interactable

        public bool OnInteract(Entity who, bool isPlayer)
        {
            // The item is created with the interactor's instance guid in this entity's scene
            // before the proxy entity is destroyed. The event then reports the spawned item, that
            // guid and whether a player picked it up.
            Item spawned = Systems.Items.SpawnItem(ItemId, who.InstanceGuid, Scene);
            Systems.Entities.DestroyEntity(EntityGuid);
            Systems.Items.Events.TriggerItemPickedUpEvent(spawned, who.InstanceGuid, isPlayer);
            return true;
        }

        public bool AllowProximityInteraction()
        {
            return false;
        }

        public string GetHoverText()
        {
            if (Descriptor == null)
            {
                return "ERROR";
            }
            return Descriptor.Name;
        }

        public Color GetOutlineColor()
        {
            return Color.white;
        }
        public bool IsInteractable()
        {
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
