/*
 * Moves the object from PointA to PointB and back once every Rate seconds, easing each half.
 */
using UnityEngine;

using IXNOREN.Utils;

namespace IXNOREN.General.Behaviors
{
	public sealed class MoveBetween : MonoBehaviour
	{
		public GameObject PointA;
		public GameObject PointB;

		public float Rate = 10.0f;
		public EasingType Interpolation;

		private float StartTime;

		private void Start()
		{
			StartTime = Time.time;
		}

		private void Update()
		{
			float fract = MathUtils.Fract01((Time.time - StartTime) / Rate);

			if (fract < 0.5f)
			{
				fract /= 0.5f;
				fract = Easing.Ease(Interpolation, fract);
			}
			else
			{
				// With Rate 10, second 2.5 maps to 0.5 on the way out and second 7.5 maps to 0.5
				// on the way back, before easing.
				fract = 1.0f - ((fract - 0.5f) * 2);
				fract = Easing.Ease(Interpolation, fract);
			}

			transform.position = Vector3.Lerp(PointA.transform.position, PointB.transform.position, fract);
		}
	}
}
