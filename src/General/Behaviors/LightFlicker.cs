/*
 * Flickers a light by averaging a sine of time with scaled random noise, smoothing that over a
 * running average, and scaling the light's original intensity and range.
 */
using System;
using UnityEngine;

using IXNOREN.Utils;

namespace IXNOREN.General.Behaviors
{
	public sealed class LightFlicker : IXNORENBehaviour
	{
		public Light LightSource;

		public float FlickerRate = 1.0f;
		public float RandomStrength = 1.0f;

		public bool PrebakeFlicker = false;

		public bool ModifyIntensity = true;
		public float MinIntensityModifier = 0.8f;
		public float MaxIntensityModifier = 1.0f;

		public bool ModifyRange = true;
		public float MinRangeModifier = 0.95f;
		public float MaxRangeModifier = 1.0f;

		private RunningAverage SmoothedFlicker;
		private System.Random Random;

		private float OriginalIntensity;
		private float OriginalRange;

		private void Start()
		{
			// Averaging over 30 samples keeps jumps from one frame to the next small.
			SmoothedFlicker = new RunningAverage(30);
			Random = Systems?.Random ?? new System.Random();

			if (LightSource == null)
			{
				LightSource = gameObject.GetComponent<Light>();
			}

			if (LightSource.type == LightType.Point)
			{
				OriginalRange = LightSource.range;
			}
			else
			{
				// Only point lights have their range changed; for other types, ModifyRange is
				// switched off.
				ModifyRange = false;
			}

			OriginalIntensity = LightSource.intensity;
		}

		private void Update()
		{
			float noise = (GetTimedModifier() + GetRandomModifier()) * 0.5f;
			float smoothed = SmoothedFlicker.Add(noise);

			if (ModifyIntensity)
			{
				// The smoothed value maps between the min and max modifiers: with 0.8 and 1.0, a
				// value of 0.5 gives 0.9 times the original intensity; it is not clamped.
				LightSource.intensity = ((smoothed * (MaxIntensityModifier - MinIntensityModifier)) + MinIntensityModifier) * OriginalIntensity;
			}

			if (ModifyRange)
			{
				LightSource.range = ((smoothed * (MaxRangeModifier - MinRangeModifier)) + MinRangeModifier) * OriginalRange;
			}
		}

		private float GetTimedModifier()
		{
			return Mathf.Sin(Time.time * FlickerRate);
		}

		private float GetRandomModifier()
		{
			return Random.NextFloat() * RandomStrength;
		}
	}
}
