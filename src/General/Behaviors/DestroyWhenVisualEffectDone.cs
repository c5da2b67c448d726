/*
 * Destroys its GameObject after its visual effect has first had a system awake and then has had
 * none awake for more than one second.
 */
using UnityEngine;
using UnityEngine.VFX;

namespace IXNOREN.General.Behaviors
{
	public sealed class DestroyWhenVisualEffectDone : MonoBehaviour
	{
		public VisualEffect Vfx;

		private bool HasStartedPlaying = false;
		private float LastTimeAwake = 0.0f;

		private void Start()
		{
			Vfx = Vfx != null ? Vfx : gameObject.GetComponent<VisualEffect>();
			if (Vfx == null) Destroy(gameObject);
		}

		private void Update()
		{
			if (HasStartedPlaying == false)
			{
				HasStartedPlaying = Vfx.HasAnySystemAwake();
				return;
			}

			if (Vfx.HasAnySystemAwake())
			{
				LastTimeAwake = Time.time;
				return;
			}

			// The one-second grace stops brief gaps between awake systems from ending the object.
			if ((Time.time - LastTimeAwake) > 1)
			{
				Destroy(gameObject);
			}
		}
	}
}
