/*
 * Bobs the object's local Y along a sine of time, up to Distance either side of the height
 * captured on enable, and restores that height on disable.
 */
using UnityEngine;

namespace IXNOREN.General.Behaviors
{
	public sealed class OscillateUpDown : MonoBehaviour
	{
		public float Distance = 0.25f;
		public float Rate = 0.5f;

		private float OriginalY;

		private void OnEnable()
		{
			OriginalY = transform.localPosition.y;
		}

		private void OnDisable()
		{
			SetLocalY(OriginalY);
		}

		private void Update()
		{
			float dy = Mathf.Sin(Time.time * Rate) * Distance;
			SetLocalY(OriginalY + dy);
		}

		private void SetLocalY(float y)
		{
			var p = transform.localPosition;
			p.y = y;
			transform.localPosition = p;
		}
	}
}
