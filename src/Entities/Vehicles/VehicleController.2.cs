/*
 * Base class for a vehicle that tracks its controlling entity and its velocity. Start gathers
 * every VehicleBehaviour below it and hands each the vehicle. Boarding and disembarking go through
 * ControllerSeat; only when the seat agrees does ControllerEntity change, the components get
 * notified and an entity event fire. Subclasses supply IsKinematic and the velocity update.
 */
using System.Collections.Generic;
using IXNOREN.Input;
using UnityEngine;
using IXNOREN.Animation;

namespace IXNOREN.Entities.Vehicles
{
    public abstract class VehicleController : IXNORENBehaviour
    {
        public abstract bool IsKinematic { get; }

        public Entity ControllerEntity { get; private set; }

        public VehicleSeat ControllerSeat;

        public AnimationKey ControllerSeatAnimation;

        public VehicleControlPoint VehicleControlPoint;

        public IPlayerInputInterceptor PlayerInputInterceptor { get; protected set; }

        protected List<VehicleBehaviour> VehicleComponents { get; private set; }

        public Vector3 CurrentVelocity { get; protected set; }

        public float CurrentSpeed { get; protected set; }

        protected virtual void Start()
        {
            VehicleComponents = new List<VehicleBehaviour>(GetComponentsInChildren<VehicleBehaviour>());

            foreach (VehicleBehaviour vehicleComponent in VehicleComponents)
            {
                vehicleComponent.OnVehicleSet(this);
            }
        }

        protected virtual void Update()
        {
            // Kinematic vehicles are sampled every frame. Physics-driven ones are sampled in
            // FixedUpdate so the value follows the physics step.
            if (IsKinematic)
            {
                UpdateCurrentVelocity();
            }
        }

        protected virtual void FixedUpdate()
        {
            if (IsKinematic == false)
            {
                UpdateCurrentVelocity();
            }
        }

        protected abstract void UpdateCurrentVelocity();

        public bool BoardEntity(CharacterEntity entity)
        {
            // A missing seat yields null, which is not true, so boarding fails just as it does
            // when the seat refuses.
            if (ControllerSeat?.SeatEntity(entity) != true)
            {
                return false;
            }

            ControllerEntity = entity;

            // VehicleComponents is filled in Start, so boarding depends on Start having run.
            foreach (VehicleBehaviour vehicleComponent in VehicleComponents)
            {
                vehicleComponent.OnEntityEnteredVehicle(entity);
            }

            Systems.Entities.Events.TriggerEntityEnteredVehicleEvent(this, entity, entity.IsPlayer);

            return true;
        }

        public bool DisembarkEntity(CharacterEntity entity)
        {
            if (ControllerSeat?.DisembarkEntity(entity) != true)
            {
                return false;
            }

            ControllerEntity = null;

            foreach (VehicleBehaviour vehicleComponent in VehicleComponents)
            {
                vehicleComponent.OnEntityExitedVehicle(entity);
            }

            Systems.Entities.Events.TriggerEntityExitedVehicleEvent(this, entity, entity.IsPlayer);

            return true;
        }
    }
}
