/*
 * Helm point on a vehicle that toggles control. An entity other than the current controller is
 * boarded into the controller seat, and the controller itself is disembarked. Hover text depends
 * on who holds the helm, and interaction is refused while a non-player holds it.
 */
using IXNOREN.Interactables;
using IXNOREN.Utils;
using UnityEngine;

namespace IXNOREN.Entities.Vehicles
{
    public class VehicleControlPoint : VehicleBehaviour, IInteractable
    {
        public bool OnInteract(Entity who, bool isPlayer)
        {
            if (Vehicle == null)
            {
                Logger.Warning("Entity '" + who.name + "' interacted with InteractableVehicleControl component that is not a child of a VehicleController. No action.");

                return false;
            }

            if (who != Vehicle.ControllerEntity)
            {
                // An occupied helm cannot be taken, because the seat refuses when it is already
                // filled. An entity that is not a CharacterEntity becomes null and is also
                // refused.
                return Vehicle.BoardEntity(who as CharacterEntity);
            }

            return Vehicle.DisembarkEntity(who as CharacterEntity);
        }

        public bool AllowProximityInteraction()
        {
            return false;
        }

        public string GetHoverText()
        {
            if (Vehicle.ControllerEntity == null)
            {
                return "Sail";
            }

            if (Vehicle.ControllerEntity.IsPlayer)
            {
                return "Leave Helm";
            }

            return "Occupied";
        }

        public Color GetOutlineColor()
        {
            return Color.white;
        }

        public bool IsInteractable()
        {
            // An empty helm or one held by the player stays interactable, so the player can use it
            // to leave.
            if (Vehicle?.ControllerEntity != null && Vehicle.ControllerEntity.IsPlayer == false)
            {
                return false;
            }

            return true;
        }

        public void OnInteractHoverEnter()
        {
        }

        public void OnInteractHoverExit()
        {
        }

        public void OnInteractProximityEnter()
        {
        }

        public void OnInteractProximityExit()
        {
        }
    }
}
