/*
 * Keeps a rudder position in -1..1 that moves toward the steering input at a set rate and returns
 * to center when the input stops. It turns the visual mesh by each change and returns a sideways
 * vector proportional to the position.
 */
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.Entities.Vehicles
{
	public sealed class BoatRudder : IXNORENBehaviour
	{
		public float MaxTorque = 100f;
		public float TurningRate = 1f;
		public float RudderMinMaxYaw = 30f;
		public MeshRenderer RudderVisual;
		private float RudderPosition;

		public Vector3 CalculateRudderTorque(float direction, float rudderModifier)
		{
			float rudderDelta = UpdateRudderPosition(direction);
			UpdateRudderRotation(rudderDelta);

			// The torque is pushed at the rudder's position.
			return transform.right * rudderModifier * RudderPosition * MaxTorque;
		}

		private float UpdateRudderPosition(float direction)
		{
			// The rudder moves 1/TurningRate per second, which is 0.02 per step at TurningRate 1
			// and fixedDeltaTime 0.02. The rudder moves in the opposite sign to the input
			// direction.
			float moveAmount = Time.fixedDeltaTime / TurningRate;
			float delta = 0f;
			
			if (direction.IsZero())
			{
				// Move the rudder back to the center.
				if (RudderPosition < 0f)
				{
					delta = moveAmount;
				}
				else if (RudderPosition > 0f)
				{
					delta = -moveAmount;
				}

				float requiredDelta = 0f - RudderPosition;
				// Recentering stops at zero instead of overshooting; for example, at 0.01 the step
				// is -0.01.
				if (Mathf.Abs(requiredDelta) < Mathf.Abs(delta))
				{
					delta = requiredDelta;
				}
			}
			else
			{
				delta = moveAmount * -direction;
			}

			float newPosition = Mathf.Clamp(RudderPosition + delta, -1f, 1f);
			// The delta after clamping is returned, so the visual turns only by what the rudder
			// actually moved; the full -1..1 range spans twice RudderMinMaxYaw degrees.
			float finalDelta = newPosition - RudderPosition;
			RudderPosition = newPosition;
			return finalDelta;
		}

		private void UpdateRudderRotation(float rudderDelta)
		{
			if (RudderVisual == null || rudderDelta.IsZero())
			{
				return;
			}

			RudderVisual.transform.RotateAround(RudderVisual.bounds.center, RudderVisual.transform.up, rudderDelta * RudderMinMaxYaw);
		}
	}
}
