/*
 * Spins the object about its own axis, or orbits TargetPoint while looking at it, by an angle of
 * Rate scaled by frame time.
 */
using UnityEngine;

namespace IXNOREN.General.Behaviors
{
	public sealed class RotateSpin : MonoBehaviour
	{
		public Vector3 TargetPoint;

		public float Rate = 1.0f;
		public Vector3 Axis = Vector3.up;
		public bool RotateAroundSelf = true;

		private void Update()
		{
			float rot = Time.deltaTime * Rate;
			if (RotateAroundSelf)
			{
				gameObject.transform.RotateAroundLocal(Axis, rot);
			}
			else
			{
				gameObject.transform.RotateAround(TargetPoint, Axis, rot);
				// Looking at the point after each orbit step keeps the object facing the center.
				gameObject.transform.LookAt(TargetPoint);
			}
		}
	}
}
