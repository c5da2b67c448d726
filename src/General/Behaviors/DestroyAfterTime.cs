/*
 * Destroys its GameObject on the first frame where the summed frame time exceeds TimeToLive
 * seconds.
 */
using UnityEngine;

namespace IXNOREN.General.Behaviors
{
	public sealed class DestroyAfterTime : MonoBehaviour
	{
		public float TimeToLive;

		private float Elapsed;

		private void Update()
		{
			Elapsed += Time.deltaTime;
			if (Elapsed > TimeToLive)
			{
				Destroy(gameObject);
			}
		}
	}
}
