/*
 * Base for vehicles. At Start it collects every VehicleBehaviour among its children, inactive ones
 * included, and gives each a reference to itself. Possession switches to the third-person camera
 * and is passed on to those behaviours, as is unpossession. Each fixed step calls the subclass's
 * UpdateCurrentVelocity.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using UnityEngine;
using IXNOREN.Input;
using IXNOREN.Utils;

namespace IXNOREN.Entities.Vehicles
{
	public abstract class VehicleController : EntityBehaviour
	{
		private List<VehicleBehaviour> Behaviours = new List<VehicleBehaviour>();
		
		protected override void Start()
		{
			base.Start();

			// Behaviours are collected only once, so any added later receive no vehicle and no
			// enter or exit calls.
			GetComponentsInChildren(true, Behaviours);
			Behaviours.ForEach(x => x.OnVehicleSet(this));
		}

		protected virtual void Update()
		{
			// No-op
		}

		protected virtual void FixedUpdate()
		{
			UpdateCurrentVelocity();
		}
		
		public override void OnEntityPossessed(Entity entity, CharacterController.Factions factionId)
		{
			base.OnEntityPossessed(entity, factionId);

			CameraSystem.TransitionToCamera(CameraType.ThirdPerson);
			Behaviours.ForEach(x => x.OnEntityEnteredVehicle(entity));
		}

		public override void OnEntityUnpossessed(Entity entity)
		{
			base.OnEntityUnpossessed(entity);
			Logger.Info("Exiting vehicle");
			Behaviours.ForEach(x => x.OnEntityExitedVehicle(entity));
		}

		protected override Vector3 GetInitialLookDirection()
		{
			return transform.forward;
		}

		abstract protected void UpdateCurrentVelocity();
	}
}
