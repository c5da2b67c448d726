/*
 * Each frame, points the object's forward along the world-space Forward vector.
 */
using UnityEngine;

namespace IXNOREN.General.Behaviors
{
	public sealed class MaintainOrientation : IXNORENBehaviour
	{
		public Vector3 Forward = Vector3.up;

		private void Update()
		{
			transform.LookAt(transform.position + Forward);
		}
	}
}
