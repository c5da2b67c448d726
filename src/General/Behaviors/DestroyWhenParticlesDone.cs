/*
 * Destroys its GameObject once its particle system, taken from the field or the same object, has
 * been seen playing and then stops.
 */
using UnityEngine;

namespace IXNOREN.General.Behaviors
{
	public sealed class DestroyWhenParticlesDone : MonoBehaviour
	{
		public ParticleSystem Particles;

		private bool HasStartedPlaying = false;

		private void Start()
		{
			Particles = Particles != null ? Particles : gameObject.GetComponent<ParticleSystem>();
			if (Particles == null) Destroy(gameObject);
		}

		private void Update()
		{
			if (Particles.isPlaying)
			{
				HasStartedPlaying = true;
				return;
			}
			// Waiting for a seen play keeps a system that has not started yet alive.
			if (HasStartedPlaying)
			{
				Destroy(gameObject);
			}
		}
	}
}
