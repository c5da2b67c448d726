/*
 * Moves the object down at a speed that starts at Velocity and grows by 9.807 units per second,
 * every second.
 */
using UnityEngine;

namespace IXNOREN.General.Behaviors
{
	public sealed class FakeGravity : MonoBehaviour
	{
		private const float Gravity = 9.807f;

		public float Velocity = 0.0f;

		private void Update()
		{
			Velocity += Gravity * Time.deltaTime;
			transform.Translate(Vector3.down * Velocity * Time.deltaTime, Space.World);
		}
	}
}
