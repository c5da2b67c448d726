/*
 * Character state for riding a vehicle. It is entered through OnEntityAction: an EnterVehicle
 * action records the current frame and the vehicle, then asks the state machine to trigger this
 * state, and IsValidState holds only during that same frame. On entry the character's dynamic
 * rigidbodies, solid colliders and the listed behaviour types are switched off and recorded, the
 * vehicle's seat animation plays, and the seat's hand targets are enabled. On exit those records
 * are used to switch back exactly what was switched off, and the records, animation and vehicle
 * reference are cleared. ExitVehicle flags an exit only while the character is in a vehicle.
 */
using System;
using System.Collections.Generic;
using KinematicCharacterController;
using UnityEngine;
using IXNOREN.Animation;
using IXNOREN.Entities.Vehicles;
using IXNOREN.General.Behaviors.Buoyancy;
using IXNOREN.Utils;

namespace IXNOREN.Entities.State.Character {
    public sealed class VehicleState : CharacterState {
		public override CharacterStateType StateType => CharacterStateType.Vehicle;

		private List<Rigidbody> DisabledRigidbodies;
		private List<Collider> DisabledColliders;
		private List<MonoBehaviour> DisabledComponents;
		private VehicleController Vehicle;
		private TrackedAnimation VehicleAnimation;
		/// <summary>
		/// DisableGeneric switches off the components of these types while the character is seated.
		/// </summary>
		private static Type[] ComponentTypesToDisable = {
			typeof(KinematicCharacterMotor),
			typeof(PlayerControllerBuoyancy)
		};

		/// <summary>
		/// -1 never equals a frame count, so the state is not valid until a request has been made.
		/// </summary>
		private int EnterVehicleRequestedFrame = -1;

		/// <summary>
		/// Valid only on the frame the request was made, so the state machine can enter this state
		/// only in that frame.
		/// </summary>
		public override bool IsValidState() => EnterVehicleRequestedFrame == Time.frameCount;
		public override bool CanTransitionTo(int state) => true;
		public override bool CanTransitionFrom(int state) => true;

		public override void OnStateEnter(int previousState) {
			Context.IsInVehicle = true;

			// Disabling occurs before creating the animation, because we need to be sure the animator is enabled.
			DisableCharacter();

			// Uses the Vehicle set by the EnterVehicle action in the same frame.
			VehicleAnimation = CharacterAnimator.CreateAnimation(Vehicle.ControllerSeatAnimation);
			CharacterAnimator.Play(VehicleAnimation, 0.2f, CharacterLayer.Base);

			Vehicle.ControllerSeat.Hand1?.Enable(CharacterAnimator.InverseKinematics);   
			Vehicle.ControllerSeat.Hand2?.Enable(CharacterAnimator.InverseKinematics);
			CharacterAnimator.InverseKinematics.DisableFootGrounding();
		}

		public override void OnStateExit(int nextState) {
			Context.IsInVehicle = false;

			EnableCharacter();
			CharacterAnimator.Stop(VehicleAnimation);

			Vehicle.ControllerSeat.Hand1?.Disable(CharacterAnimator.InverseKinematics);   
			Vehicle.ControllerSeat.Hand2?.Disable(CharacterAnimator.InverseKinematics);
			VehicleAnimation = null;
			Vehicle = null;

			CharacterAnimator.InverseKinematics.EnableFootGrounding();
		}

		public override void OnStateUpdate() {
			// No implementation needed
		}

		public override bool OnEntityAction(EntityActionType actionType, object data) {
			if (actionType == EntityActionType.EnterVehicle) {
				EnterVehicleRequestedFrame = Time.frameCount;
				// The as cast gives null when data is not a VehicleController.
				Vehicle = data as VehicleController;

				return StateMachine.TriggerState(this.StateId);
			}
			else if (actionType == EntityActionType.ExitVehicle) {
				// When the character is not in a vehicle, the exit flag is set to false. The
				// action is reported as handled in both cases.
				ShouldStateExit = Context.IsInVehicle;
				return true;
			}

			return false;
		}


		private void DisableCharacter() {
			DisableRigidbodies();
			DisableColliders();
			DisableGeneric();
		}
		
		private void DisableRigidbodies() {
			// If the list already exists, the call returns early, so a second disable before an
			// enable keeps the original record of what was switched off.
			if (DisabledRigidbodies != null)
				return;

			DisabledRigidbodies = new List<Rigidbody>();

			var rigidbodies = Entity.GetComponentsInChildren<Rigidbody>();
			foreach (Rigidbody rb in rigidbodies) {
				// Only rigidbodies that are dynamic and colliding are changed and recorded, so
				// bodies already kinematic stay that way after the state is re-enabled.
				if (!rb.isKinematic && rb.detectCollisions) {
					rb.isKinematic = true;
					rb.detectCollisions = false;
					DisabledRigidbodies.Add(rb);
				}
			}
		}
		
		private void DisableColliders() {
			if (DisabledColliders != null)
				return;

			DisabledColliders = new List<Collider>();

			Collider[] colliders = Entity.GetComponentsInChildren<Collider>();
			foreach (Collider rb in colliders) {
				// Triggers and colliders that are already disabled are left alone and are not
				// recorded.
				if (rb.enabled && !rb.isTrigger) {
					rb.enabled = false;
					DisabledColliders.Add(rb);
				}
			}
		}
		
		private void DisableGeneric() {
			if (DisabledComponents != null)
				return;

			var components = Entity.gameObject.GetComponentsInChildren(true, ComponentTypesToDisable);
			DisabledComponents = new List<MonoBehaviour>(components.Count);

			foreach (object component in components) {
				// Only enabled MonoBehaviours are switched off and recorded, so each one is
				// switched back on only if it was on before.
				if (component is MonoBehaviour behaviour && behaviour.enabled) {
					behaviour.enabled = false;
					DisabledComponents.Add(behaviour);
				}
			}

			// This ensures that there are no values set within this.
			CharacterController.SetMinY(null);
			CharacterController.SetMaxY(null);
		}

		private void EnableCharacter() {
			EnableRigidbodies();
			EnableColliders();
			EnableGeneric();
		}
		
		private void EnableRigidbodies() {
			if (DisabledRigidbodies == null)
				return;

			// Each recorded body goes back to dynamic and colliding, which is the state it had
			// when recorded.
			foreach (Rigidbody rb in DisabledRigidbodies) {
				rb.isKinematic = false;
				rb.detectCollisions = true;
			}
			// Clearing the list lets the next entry build a fresh record.
			DisabledRigidbodies = null;
		}
		
		private void EnableColliders() {
			if (DisabledColliders == null)
				return;

			foreach (Collider collider in DisabledColliders) 
				collider.enabled = true;
			DisabledColliders = null;
		}
		
		private void EnableGeneric() {
			if (DisabledComponents == null)
				return;

			foreach (MonoBehaviour behaviour in DisabledComponents)
				behaviour.enabled = true;
			DisabledComponents = null;
		}
	}
}
