/*
 * Once per throttle interval, records where the object last stood still and, if it has dropped
 * below y -1000, moves it back above that spot.
 */
using UnityEngine;

using IXNOREN.Input;
using IXNOREN.Utils;

namespace IXNOREN.General.Behaviors
{
	public sealed class FallSafetyNet : IXNORENBehaviour
	{
		private const float MinimumYPosition = -1000f;

		private Vector3 LastStationaryPosition;
		private Vector3 LastPosition;
		/// <summary>
		/// This is the height added above the stationary spot on reset: the larger of 10 and twice
		/// MathUtils.Max of the collider bounds size, so a Max of 8 gives 16.
		/// </summary>
		private float ResetOffset = 10f;

		public override bool ShouldThrottle => true;

		public override float ThrottleWait => 1.0f;

		private void Start()
		{
			LastStationaryPosition = transform.position;
			LastPosition = transform.position;

			Bounds? bounds = gameObject.GetEntireColliderBounds();
			if (bounds != null)
			{
				ResetOffset = UnityEngine.Mathf.Max(10f, MathUtils.Max(bounds.Value.size) * 2.0f);
			}
		}

		private void Update()
		{
			if (IsThrottled()) return;

			// Moving less than 0.1 between checks counts as standing still; LastPosition is only
			// updated while the object moves.
			if (MathUtils.VectorEquals(LastPosition, transform.position, 0.1f))
			{
				LastStationaryPosition = LastPosition;
				return;
			}

			LastPosition = transform.position;
			if (LastPosition.y < MinimumYPosition)
			{
				ResetObjectPosition();
			}
		}

		private bool ResetObjectPosition()
		{
			// The || chain stops at the first handler that finds its component, so a character
			// controller wins over a Rigidbody, and the plain transform is the fallback.
			return
				ResetPositionOfCharacterController() ||
				ResetPositionOfRigidBody() ||
				ResetPositionOfTransform();
		}

		private bool ResetPositionOfCharacterController()
		{
			Input.KinematicCharacterController controller = gameObject.GetComponent<Input.KinematicCharacterController>();
			if (controller == null) return false;

			controller.SetPositionOverride(LastStationaryPosition.AddY(ResetOffset));
			return true;
		}

		private bool ResetPositionOfRigidBody()
		{
			Rigidbody rb = gameObject.GetComponent<Rigidbody>();
			if (rb == null) return false;

			// Velocities are cleared so the body does not keep its fall speed after being moved.
			rb.linearVelocity = Vector3.zero;
			rb.angularVelocity = Vector3.zero;
			rb.position = LastStationaryPosition.AddY(ResetOffset);
			return true;
		}

		private bool ResetPositionOfTransform()
		{
			transform.position = LastStationaryPosition.AddY(ResetOffset);
			return true;
		}
	}
}
