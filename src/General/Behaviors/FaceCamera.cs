/*
 * Turns the object toward the player camera on each frame the scene is ready, optionally keeping
 * some Euler axes at their previous values and optionally facing away.
 */
using UnityEngine;

using IXNOREN.Utils;

namespace IXNOREN.General.Behaviors
{
	public sealed class FaceCamera : IXNORENBehaviour
	{
		public bool OrientateX = true;
		public bool OrientateY = true;
		public bool OrientateZ = true;

		public bool FlipForward;

		private void Update()
		{
			if (!SceneReady()) return;

			if (OrientateX && OrientateY && OrientateZ)
			{
				transform.LookAt(Systems.PlayerData.PlayerCamera.transform);
			}
			else
			{
				// For partial axes, it looks at the camera and then copies the original Euler
				// angle back into each axis left unchecked.
				Quaternion originalRotation = transform.rotation;
				transform.LookAt(Systems.PlayerData.PlayerCamera.transform);

				Quaternion newRotation = transform.rotation;
				Vector3 original = originalRotation.eulerAngles;
				Vector3 corrected = newRotation.eulerAngles;

				if(OrientateX == false) corrected.x = original.x;
				if(OrientateY == false) corrected.y = original.y;
				if(OrientateZ == false) corrected.z = original.z;

				transform.rotation = Quaternion.Euler(corrected);
			}

			if (FlipForward)
			{
				transform.forward = -transform.forward;
			}
		}
	}
}
