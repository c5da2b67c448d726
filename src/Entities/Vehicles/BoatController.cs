/*
 * Drives a physics boat from input stored by BoatInputInterceptor, which sets throttle and
 * turning. Each fixed step pushes the Rigidbody with propulsion, a rudder force and a torque that
 * keeps the boat upright, then passes slammed hull triangles to the spray effect. Parts left
 * unassigned are looked up among the children at Start. Movement audio loops at the bow and idle
 * audio repeats at random intervals, with volumes computed from CurrentSpeed and whether the hull
 * is submerged, so the two fade into each other as speed changes.
 */
using System.Collections.Generic;
using UnityEngine;
using IXNOREN.Audio;
using IXNOREN.General.Behaviors.Buoyancy;
using IXNOREN.Input;
using IXNOREN.Utils;

namespace IXNOREN.Entities.Vehicles
{
	public sealed class BoatController : VehicleController
	{
		public Rigidbody Rigidbody;
		public MeshBuoyancy Buoyancy;
		public BoatPropulsion Propulsion;
		public BoatRudder Rudder;
		public BoatImpactSpray ImpactSpray;
		public Transform Bow;
		public Transform Sail;
		
		private float Throttle;
		private float ThrottleInput;
		private float TurningDirection;
		
		public float TimeToAccelerate = 3f;
		public float TimeToDeccelerate = 1f;
		public float MaxPitchAngle = 45f;
		public float MaxRollAngle = 45f;
		public float StabilizationTorque = 100f;

		public string AudioIdle;
		public float AudioIdleMinFrequency = 20f;
		public float AudioIdleMaxFrequency = 45f;
		
		public string AudioMovement;
		public float AudioMovementMinSpeed = 1f;
		public float AudioMovementMaxSpeed = 10f;
		
		public string AudioSail;
		
		public string AudioSplash;

		private float NextIdleAudioTriggerTime;
		
		private static List<string> AllAudioIds => EditorAddressableList.AudioIds;
		private static bool AudioIdsNotLoaded => AllAudioIds.Count == 0;

		public override bool IsKinematic => false;

		protected override void Start()
		{
			base.Start();
			
			PlayerInputInterceptor = new BoatInputInterceptor(this);
			// An assigned reference wins; otherwise the first matching component among the
			// children is used.
			Rigidbody = Rigidbody != null ? Rigidbody : GetComponentInChildren<Rigidbody>();
			Buoyancy = Buoyancy != null ? Buoyancy : GetComponentInChildren<MeshBuoyancy>();
			Propulsion = Propulsion != null ? Propulsion : GetComponentInChildren<BoatPropulsion>();
			Rudder = Rudder != null ? Rudder : GetComponentInChildren<BoatRudder>();
			ImpactSpray = ImpactSpray != null ? ImpactSpray : GetComponentInChildren<BoatImpactSpray>();

			// GetBoatMovementVolume is passed as a callback, so the loop's volume follows the
			// boat's speed.
			Systems.Audio.PlayLoopedAudio(AudioMovement, AudioCategory.Effect, Bow, 5f, 25f, 0f, GetBoatMovementVolume);
		}

		protected override void Update()
		{
			base.Update();
			UpdateBoatIdleAudio();
		}

		private void UpdateBoatIdleAudio()
		{
			if (Time.time > NextIdleAudioTriggerTime)
			{
				// Example: a minimum of 20 and a maximum of 45 schedule the next idle sound 20 to
				// 45 seconds from now.
				NextIdleAudioTriggerTime = Time.time + Systems.Random.NextInclusiveRange(AudioIdleMinFrequency, AudioIdleMaxFrequency);
				Systems.Audio.PlayAudio(AudioIdle, AudioCategory.Effect, transform, 5f, 25f, 1f, GetBoatIdleVolume);
			}
		}

		protected override void FixedUpdate()
		{
			ApplyPropulsion();
			ApplyRudderTorque();
			ApplyTorqueStabilization();
			TriggerParticleSpray();
			
			// Runs after the forces are added, so CurrentVelocity is refreshed from the Rigidbody
			// at the end of each step.
			base.FixedUpdate();
		}

		private void ApplyPropulsion()
		{
			UpdateThrottle();

			// Propulsion is halved when the hull is not submerged and halved again in reverse.
			// Example: Throttle -0.4 out of the water gives -0.4 × 0.25 = -0.1 of MaxForce.
			float throttle = Buoyancy.IsSubmerged() ? 1f : 0.5f;
			if (Throttle < 0f)
			{
				throttle *= 0.5f;
			}
			
			Vector3 direction = Propulsion.CalculatePropulsionForce(Throttle * throttle);
			Rigidbody.AddForce(direction);
		}

		private void UpdateThrottle()
		{
			// With no controlling entity the stored input is dropped, so the throttle falls to
			// zero.
			if (ControllerEntity == null)
			{
				ThrottleInput = 0f;
			}
			
			if (!ThrottleInput.IsZero())
			{
				// Example: fixedDeltaTime 0.02, TimeToAccelerate 3 and input 1 add about 0.0067
				// per step and reach full throttle after 3 seconds. Releasing the input drops the
				// throttle to zero at once.
				float amount = Time.fixedDeltaTime / TimeToAccelerate * ThrottleInput;
				Throttle = Mathf.Clamp(Throttle + amount, -1f, 1f);
			}
			else
			{
				Throttle = 0f;
			}
		}
		
		private void ApplyRudderTorque()
		{
			if (ControllerEntity == null)
			{
				TurningDirection = 0f;
			}

			float rudderModifier = 1f;
			Vector3 torque = Rudder.CalculateRudderTorque(TurningDirection, rudderModifier);
			// The rudder vector is applied as a force at the rudder, so its offset from the center
			// of mass turns the boat.
			Rigidbody.AddForceAtPosition(torque, Rudder.transform.position);
		}
		
		/// <summary>
		/// Applies a torque to the rigidbody in order to keep boat upright on the X and Z axes.
		/// </summary>
		private void ApplyTorqueStabilization()
		{
			Vector3 torque = CalculateXZStabilizationTorque();
			Rigidbody.AddRelativeTorque(torque);
		}

		//NOTE: Applies torque relative to the boat's space.
		private Vector3 CalculateXZStabilizationTorque()
		{
			// Euler angles arrive in the 0..360 range and are wrapped with WrapAngle before being
			// normalized.
			var rotation = transform.rotation.eulerAngles;

			// Normalized pitch axes (x, z).
			float normPitchX = Mathf.Clamp(rotation.x.WrapAngle() / MaxPitchAngle, -1f, 1f);
			float normPitchZ = Mathf.Clamp(rotation.z.WrapAngle() / MaxRollAngle, -1f, 1f);
			
			var axes = new Vector3(normPitchX, 0f, normPitchZ);
			// The torque opposes the tilt and reaches its full strength at the max angles.
			// Example: a 22.5 degree roll with MaxRollAngle 45 and StabilizationTorque 100 gives
			// -50 around local Z.
			return axes * -StabilizationTorque;
		}

		public void ToggleThrottle(float throttle)
		{
			// Throttle input is clamped to -1..1, while the turning direction below is stored as
			// given.
			ThrottleInput = Mathf.Clamp(throttle, -1f, 1f);
		}

		public void SetTurningDirection(float direction)
		{
			TurningDirection = direction;
		}

		protected override void UpdateCurrentVelocity()
		{
			// Without a Rigidbody, the previous velocity and speed are kept.
			if (Rigidbody == null)
			{
				return;
			}
			CurrentVelocity = Rigidbody.linearVelocity;
			CurrentSpeed = CurrentVelocity.magnitude;		}

		private void TriggerParticleSpray()
		{
			if (ImpactSpray == null || !ImpactSpray.enabled || !ImpactSpray.gameObject.activeInHierarchy)
			{
				return;
			}

			ImpactSpray.OnUpdate(Buoyancy.SlammedTriangles, Buoyancy.WaterLine);
		}

		private float GetBoatMovementVolume()
		{
			// Maps speed between AudioMovementMinSpeed and AudioMovementMaxSpeed to 0..1, so 5.5
			// with 1 and 10 gives 0.5; the sound is silent unless the hull is submerged.
			float normalSpeed = Mathf.Clamp01((CurrentSpeed - AudioMovementMinSpeed) / (AudioMovementMaxSpeed - AudioMovementMinSpeed));
			float submergedVolume = Buoyancy.IsSubmerged() ? 1f : 0f;
			return normalSpeed * submergedVolume;
		}

		private float GetBoatIdleVolume()
		{
			// Full volume at rest, fading to zero at AudioMovementMinSpeed; for example, 0.5 with
			// a minimum of 1 gives 0.5.
			float normalSpeed = 1f - Mathf.Clamp01(CurrentSpeed / AudioMovementMinSpeed);
			float submergedVolume = Buoyancy.IsSubmerged() ? 1f : 0f;
			return normalSpeed * submergedVolume;
		}
	}
}
