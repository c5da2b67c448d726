/*
 * Serializable settings for one region effect: its prefab and placement, concurrency and duration
 * limits, the random wait range between spawns, and the influence, storm-intensity and hour
 * windows that gate spawning.
 */
using System;
using UnityEngine;

namespace IXNOREN.World
{
	[Serializable]
	public sealed class RegionEffect
	{
		public string Name;
		public GameObject EffectPrefab;
		public bool SpawnOnPlayer = true;
		public float MaxDistance = 10f;
		public int MaxConcurrentEffects = 1;
		public float MaxDuration = 10f;

		public float MinWaitTime = 20f;
		public float MaxWaitTime = 60f;

		public float MinRegionInfluence = 0.5f;

		public float MinStormIntensity;
		public float MaxStormIntensity = 0.5f;

		public bool AtAnyTime = true;
		public int MinHour;
		public int MaxHour = 24;
	}
}
