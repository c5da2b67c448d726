/*
 * Fades the particles' start alpha with horizontal distance to the primary camera, peaking midway
 * between VisibleMinDistance and VisibleMaxDistance, and hides the particles beyond the maximum.
 */
using UnityEngine;

using IXNOREN.Utils;

namespace IXNOREN.General.Behaviors
{
	public sealed class DimParticlesOnProximity : IXNORENBehaviour
	{
		public ParticleSystem Particles;

		public float VisibleMinDistance = 5.0f;
		public float VisibleMaxDistance = 50.0f;

		private float VisibleMidPoint = 0.0f;
		private Color StartColor;

		private ParticleSystem.MainModule MainModule;

		private void Start()
		{
			// Despite the name, this is half the visible span, used as the distance from the
			// minimum to the peak.
			VisibleMidPoint = (VisibleMaxDistance - VisibleMinDistance) * 0.5f;
			StartColor = Particles.main.startColor.color;			
			MainModule = Particles.main;
		}

		private void Update()
		{
			Camera cam = CameraUtils.GetPrimaryCamera();
			if (cam == null) return;

			Vector3 dir = (transform.position - cam.transform.position).xnz();
			float distance = dir.magnitude;

			if (distance > VisibleMaxDistance)
			{
				Particles.gameObject.SetActive(false);
				return;
			}
			Particles.gameObject.SetActive(true);

			float t = ToMidpoint01(distance);
			StartColor.a = t;
			MainModule.startColor = StartColor;
		}

		/// <summary>
		/// With the defaults 5 and 50 (half-span 22.5), distance 16.25 gives 0.5, 27.5 gives 1, and
		/// 50 gives 0; anything under 5 gives 0.
		/// </summary>
		private float ToMidpoint01(float distance)
		{
			float clamped = distance - VisibleMinDistance;

			if (clamped > VisibleMidPoint)
			{
				return 1.0f - Mathf.Clamp01((clamped - VisibleMidPoint) / VisibleMidPoint);
			}

			return Mathf.Clamp01(clamped / VisibleMidPoint);
		}
	}
}
