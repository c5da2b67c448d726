/*
 * Holds at most one character. Seating asks the character to accept an EnterVehicle action,
 * parents it to the seat at zero local offset and raises an entered event. Disembarking asks it to
 * accept ExitVehicle, unparents it, passes its pose to its controller and raises an exited event.
 */
using IXNOREN.Animation;
using UnityEngine;

namespace IXNOREN.Entities.Vehicles
{
    public sealed class VehicleSeat : VehicleBehaviour
    {
        public IKHandTarget Hand1;
        public IKHandTarget Hand2;

        public bool IsOpen
        {
            get { return Entity == null; }
        }

        public CharacterEntity Entity { get; private set; }

        public bool SeatEntity(CharacterEntity entity)
        {
            if (entity == null || Entity != null)
            {
                return false;
            }

            // If the entity reports the action as unhandled, the seat stays open and nothing is
            // moved.
            if (entity.TriggerEntityAction(EntityActionType.EnterVehicle, Vehicle) == false)
            {
                return false;
            }

            Entity = entity;

            Entity.transform.parent = transform;
            Entity.transform.localPosition = Vector3.zero;
            Entity.transform.localRotation = Quaternion.identity;

            Systems.Entities.Events.TriggerEntityEnteredVehicleEvent(Vehicle, Entity, Entity.IsPlayer);

            return true;
        }

        public bool DisembarkEntity(CharacterEntity entity)
        {
            if (entity == null || entity != Entity)
            {
                return false;
            }

            if (entity.TriggerEntityAction(EntityActionType.ExitVehicle) == false)
            {
                Logger.Error("Entity '" + entity.name + "' (" + entity.Id + ") failed to exit vehicle.");

                return false;
            }

            Entity.transform.parent = null;
            // Unparenting keeps the world pose, which then goes to the controller as overrides so
            // the character starts where the seat left it.
            Entity.Controller.SetPositionOverride(entity.transform.position, true);
            Entity.Controller.SetRotationOverride(entity.transform.rotation);

            Systems.Entities.Events.TriggerEntityExitedVehicleEvent(Vehicle, Entity, Entity.IsPlayer);

            // Cleared last because the event above still reads Entity.
            Entity = null;

            return true;
        }
    }
}
