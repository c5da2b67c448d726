/*
 * Shakes a GameObject with noise-driven offsets to its position and rotation. Each frame, Update
 * removes the offset it applied last frame, samples noise at the current time, applies and caches
 * the new offset, so offsets never pile up. Strength falls linearly at FallOffRate per second. The
 * component destroys itself once MathUtils.IsZero with tolerance 1e-4 reports the strength as
 * zero. The static Apply methods create, replace or distance-scale a shake.
 */
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.General.Behaviors {
	public sealed class Shake : IXNORENBehaviour {
		public ShakeDescriptor Descriptor = new ShakeDescriptor();

		private SimplexNoise Noise;

		private Vector3 CachedTranslationDelta;
		private Vector3 CachedRotationalDelta;

		/// <summary>
		/// A weaker shake never replaces a stronger one already running; otherwise the old
		/// component is destroyed and a new one takes a copy of the descriptor.
		/// </summary>
		public static void Apply(GameObject toShake, ShakeDescriptor descriptor) {
			if (toShake == null) {
				return;
			}

			Shake existing = toShake.GetComponent<Shake>();

			if (existing != null) {
				if (existing.Descriptor.Strength > descriptor.Strength) {
					return;
				}

				// Undoing the old shake's cached offsets returns the object to its unshaken pose,
				// because the new component starts from zero deltas.
				existing.transform.position -= existing.CachedTranslationDelta;
				existing.transform.rotation = Quaternion.Euler(existing.transform.rotation.eulerAngles - existing.CachedRotationalDelta);
				// Disabling stops the old component from updating again before Destroy takes
				// effect later in the frame.
				existing.enabled = false;
				Destroy(existing);
			}

			// A copy, so decay in the running shake never changes the caller's descriptor.
			toShake.AddComponent<Shake>().Descriptor = new ShakeDescriptor {
				Strength = descriptor.Strength,
				StrengthExponent = descriptor.StrengthExponent,
				Speed = descriptor.Speed,
				FallOffRate = descriptor.FallOffRate,
				TranslationalShake = descriptor.TranslationalShake,
				RotationalShake = descriptor.RotationalShake,
				MaxTranslationalShake = descriptor.MaxTranslationalShake,
				MaxRotationalShake = descriptor.MaxRotationalShake
			};
		}

		public static void Apply(GameObject toShake, ShakeDescriptor descriptor, Vector3 source, float maxCutoff, float minCutoff) {
			float distanceToCenter = Vector3.Distance(toShake.transform.position, source);

			if (distanceToCenter > minCutoff) {
				return;
			}

			// Full strength inside maxCutoff, none beyond minCutoff, and linear in between:
			// maxCutoff 5, minCutoff 15 and distance 10 give 0.5. The caller's descriptor has its
			// Strength scaled in place.
			float strengthMultiplier = 1f - Mathf.Clamp01((distanceToCenter - maxCutoff) / (minCutoff - maxCutoff));
			descriptor.Strength *= strengthMultiplier;
			Apply(toShake, descriptor);
		}

		private void Start() {
			// A fixed seed makes every shake follow the same noise pattern.
			this.Noise = new SimplexNoise {
				Seed = 1337
			};
		}

		private void Update() {
			if (MathUtils.IsZero(Descriptor.Strength, 1e-4f)) {
				enabled = false;
				Destroy(this);
				return;
			}

			// Strength 0.5 with exponent 2 gives 0.25, so the shake fades faster than Strength
			// itself falls.
			float shakeStrength = Mathf.Pow(Descriptor.Strength, Descriptor.StrengthExponent);

			// The offsets 0, 100 and 1000 in the first coordinate give each axis its own noise
			// track.
			Vector3 shakeVector = new Vector3(
				(this.Noise.GetValue(0f, Time.time * this.Descriptor.Speed) * 2f - 1f) * shakeStrength,
				(this.Noise.GetValue(100f, Time.time * this.Descriptor.Speed) * 2f - 1f) * shakeStrength,
				(this.Noise.GetValue(1000f, Time.time * this.Descriptor.Speed) * 2f - 1f) * shakeStrength
			);

			if (Descriptor.TranslationalShake) {
				transform.position -= CachedTranslationDelta;
				CachedTranslationDelta = shakeVector.Multiply(Descriptor.MaxTranslationalShake);
				transform.position += CachedTranslationDelta;
			}

			if (Descriptor.RotationalShake) {
				transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles - CachedRotationalDelta);
				CachedRotationalDelta = shakeVector.zxy().Multiply(Descriptor.MaxRotationalShake);
				transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles + CachedRotationalDelta);
			}

			// Clamp01 also caps strengths above 1 after the first frame; with the defaults, a
			// strength of 1 reaches 0 in about 0.67 s.
			Descriptor.Strength = Mathf.Clamp01(Descriptor.Strength - Descriptor.FallOffRate * Time.deltaTime);
		}

		public sealed class ShakeDescriptor {
			public float Strength = 1f;
			public float StrengthExponent = 2f;
			public float Speed = 25f;
			public float FallOffRate = 1.5f;
			public bool TranslationalShake = true;
			public bool RotationalShake = true;
			public Vector3 MaxTranslationalShake = new Vector3(0.5f, 0.5f, 0.5f);
			public Vector3 MaxRotationalShake = new Vector3(2f, 2f, 2f);
		}
	}
}
