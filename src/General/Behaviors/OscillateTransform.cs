/*
 * Moves and scales a target along a sine of game time around values captured on enable, either all
 * the time or for Duration seconds per trigger, and restores the captured transform on disable or
 * destroy.
 */
using UnityEngine;

using IXNOREN.Utils;

namespace IXNOREN.General.Behaviors
{
	public sealed class OscillateTransform : MonoBehaviour
	{
		public GameObject Target;
		public float Rate = 0.5f;

		public bool Loop;
		public bool Trigger;
		public float Duration = 1.0f;
		public bool DeactivateAfterRun;

		public float PositionDelta;
		public Vector3 PositionDirection;

		public float ScaleDelta;
		public Vector3 ScaleMask;

		public float RotationDelta;
		public Vector3 RotationDirection;

		private Vector3 OriginalPosition;
		private Vector3 OriginalScale;
		/// <summary>
		/// Stored as Euler angles and rebuilt with Quaternion.Euler in ResetState.
		/// </summary>
		private Vector3 OriginalRotation;

		private float ElapsedTime = 0.0f;

		private void OnEnable()
		{
			if (Target == null)
			{
				Target = gameObject;
			}

			ElapsedTime = 0.0f;

			OriginalPosition = Target.transform.position;
			OriginalScale = Target.transform.localScale;

			OriginalRotation = Target.transform.rotation.eulerAngles;

			// Only the position direction is normalized; ScaleMask is used as given.
			if (MathUtils.IsZero(PositionDirection) == false)
			{
				PositionDirection.Normalize();
			}
		}

		private void OnDisable()
		{
			ResetState();
		}

		private void OnDestroy()
		{
			ResetState();
		}

		private void ResetState()
		{
			Target.transform.position = OriginalPosition;
			Target.transform.localScale = OriginalScale;
			Target.transform.rotation = Quaternion.Euler(OriginalRotation.x, OriginalRotation.y, OriginalRotation.z);
		}

		private void Update()
		{
			// Once a non-looping run is over, this deactivates the object when DeactivateAfterRun
			// is set, and that also fires the OnDisable reset.
			bool shouldRun = ShouldRun();
			if (shouldRun == false)
			{
				if (DeactivateAfterRun)
				{
					gameObject.SetActive(false);
				}
				return;
			}

			// The phase follows Time.time, not the run's elapsed time, so a triggered run starts
			// at whatever offset the sine has at that moment.
			float sine = Mathf.Sin(Time.time * Rate);

			if (MathUtils.IsZero(PositionDelta) == false)
			{
				float value = (PositionDelta * sine);
				Target.transform.position = OriginalPosition + new Vector3(value, value, value).Multiply(PositionDirection);
			}

			if (MathUtils.IsZero(ScaleDelta) == false)
			{
				float value = ScaleDelta * sine;
				Target.transform.localScale = OriginalScale + new Vector3(value, value, value).Multiply(ScaleMask);
			}
		}

		private bool ShouldRun()
		{
            // Without Loop, a run lasts while ElapsedTime is at most Duration, and setting Trigger
            // restarts it; with Duration 1, it runs for about one second of frames after enable or
            // trigger.
            if (Loop == false)
            {
                if (Trigger == true)
                {
                    Trigger = false;
                    ElapsedTime = 0.0f;
                }

                if (ElapsedTime > Duration)
                {
                    return false;
                }

                ElapsedTime += Time.deltaTime;
            }
            else
            {
                ElapsedTime = 0.0f;
            }

			return true;
		}
	}
}
