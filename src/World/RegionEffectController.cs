/*
 * Spawns and expires region effect instances near the player. Every half second OnUpdate prunes
 * expired or destroyed instances. It then tests each effect of each region in the tracker's cached
 * list and spawns those that pass IsReadyForSpawn. Per-name counters in ActiveEffectData are
 * shared by Increment, Decrement and the spawn gate, and a teleport longer than 10 units destroys
 * all live instances.
 */
using UnityEngine;
using System.Collections.Generic;
using IXNOREN.Utils;
using IXNOREN.General.Behaviors;
using System;
using IXNOREN.Entities;
using System.Linq;

namespace IXNOREN.World
{
	public sealed class RegionEffectController
	{
		/// <summary>
		/// One live instance and the time span after which PruneInactiveEffects destroys it.
		/// </summary>
		private sealed class ActiveRegionEffect
		{
			public string Name;
			public GameObject Instance;
			public float SpawnTime;
			public float Duration;
		}

		/// <summary>
		/// Per-name counters, so effects with the same Name in different regions share one entry
		/// and one concurrency limit.
		/// </summary>
		private sealed class RegionEffectData
		{
			public string Name;
			public int CountAlive;
			public float LastSpawnAt;
			public float NextSpawnAt;
		}
        
		private Arda World;
		private List<ActiveRegionEffect> ActiveEffects = new List<ActiveRegionEffect> ();
		private Dictionary<string, RegionEffectData> ActiveEffectData = new Dictionary<string, RegionEffectData> ();
		/// <summary>
		/// Starts at zero, so the first update runs once Time.time reaches 0.5 seconds.
		/// </summary>
		private float LastUpdate;
		private const float UpdateInterval = 0.5f;

		public RegionEffectController (Arda world)
		{
			World = world;

			GameManager.Instance.Entities.Events.PlayerTeleportedEvent += OnPlayerTeleported;
		}

		~RegionEffectController ()
		{
			GameManager.Instance.Entities.Events.PlayerTeleportedEvent -= OnPlayerTeleported;
		}

		public void OnUpdate ()
		{
			if (Time.time - LastUpdate < UpdateInterval) {
				return;
			}
			LastUpdate = Time.time;

			PruneInactiveEffects ();

			// The cached list only changes after the player moves a unit, so influences reflect
			// the last rebuild position.
			foreach (LocalRegionInfluence localRegion in World.LocalRegions.GetLocalRegions ()) {
				SpawnEffectsForLocalRegion (localRegion);
			}
		}

		private void SpawnEffectsForLocalRegion (LocalRegionInfluence localRegion)
		{
			if (CollectionUtils.IsNullOrEmpty (localRegion.Region.Effects)) {
				return;
			}

			foreach (RegionEffect effect in localRegion.Region.Effects) {
				if (IsReadyForSpawn (localRegion, effect)) {
					SpawnEffect (localRegion, effect);
				}
			}
		}

		private bool IsReadyForSpawn (LocalRegionInfluence localRegion, RegionEffect effect)
		{
			if (effect.EffectPrefab == null) {
				return false;
			}

			// Per-effect limits and timing
			RegionEffectData data;
			if (ActiveEffectData.TryGetValue (effect.Name, out data)) {
				if (data.CountAlive >= effect.MaxConcurrentEffects) {
					return false;
				}
				if (Time.time < data.NextSpawnAt) {
					return false;
				}
			} else {
				// Initialize data for this effect
				ActiveEffectData.Add (
					effect.Name,
					new RegionEffectData {
						Name = effect.Name,
						CountAlive = 0,
						LastSpawnAt = 0f,
						NextSpawnAt = NextSpawnTime (effect.MinWaitTime, effect.MaxWaitTime)
					}
				);
				// The first time a name is seen, it is only registered with a random first spawn
				// time. The earliest spawn is then MinWaitTime to MaxWaitTime seconds later, 20 to
				// 60 with the defaults.
				return false;
			}

			// Influence gating
			if (effect.MinRegionInfluence > localRegion.LocalInfluence) {
				return false;
			}

			// Time & weather gating
			if (!effect.AtAnyTime) {
				// Both bounds are inclusive: MinHour 6 and MaxHour 18 accept hours 6 through 18.
				bool timeIsValid = (
					World.Scene.Clock.Hour >= effect.MinHour &&
					World.Scene.Clock.Hour <= effect.MaxHour
				);
				if (!timeIsValid) {
					return false;
				}
			}

			bool stormIntensityIsValid = MathUtils.Between (
				World.Scene.Environment.Weather.LocalStormIntensity, 
				effect.MinStormIntensity, 
				effect.MaxStormIntensity
			);
			if (!stormIntensityIsValid) {
				return false;
			}

			return true;
		}

		private void SpawnEffect (LocalRegionInfluence localRegion, RegionEffect effect)
		{
			GameObject instance = GameObject.Instantiate (effect.EffectPrefab);
			instance.transform.position = GetSpawnPoint (localRegion, effect);
			if (effect.SpawnOnPlayer) {
				// Only player-spawned effects follow the player; others stay at the point from
				// GetSpawnPoint.
				instance.AddComponent<FollowPlayer> ();
			}

			ActiveEffects.Add (
				new ActiveRegionEffect {
					Name = effect.Name,
					Instance = instance,
					SpawnTime = Time.time,
					Duration = effect.MaxDuration					
				}
			);

			// The next random wait starts at spawn time, so the cooldown runs from the last spawn,
			// not from the instance's expiry.
			Increment (effect);
		}

		private Vector3 GetSpawnPoint (LocalRegionInfluence localRegion, RegionEffect effect)
		{
			if (effect.SpawnOnPlayer) {
				return GameManager.Instance.PlayerData.PlayerGo.transform.position;
			}
			// Effects not spawned on the player are placed at the world origin.
			return Vector3.zero;
		}

		private void PruneInactiveEffects ()
		{
			// Iterates backward so RemoveAt does not shift entries still to be visited.
			for (int i = ActiveEffects.Count - 1; i >= 0; --i) {
				// Example: spawned at 100 with Duration 10, the instance is removed on the first
				// update after time 110.
				bool expired = Time.time - ActiveEffects [i].SpawnTime > ActiveEffects [i].Duration;
				bool destroyed = ActiveEffects [i].Instance == null;
                
				if (expired || destroyed) {
					if (!destroyed) {
						GameObject.Destroy (ActiveEffects [i].Instance);
					}
					Decrement (ActiveEffects [i].Name);
					ActiveEffects.RemoveAt (i);
				}
			}
		}

		private void ClearActiveEffects ()
		{
			foreach (ActiveRegionEffect effect in ActiveEffects) {
				if (effect.Instance != null) {
					GameObject.Destroy (effect.Instance);
				}
				// Every tracked instance was counted once by Increment, so decrementing each one
				// keeps CountAlive consistent with the emptied list.
				Decrement (effect.Name);
			}
			ActiveEffects.Clear ();
		}

		private void OnPlayerTeleported (Entity player, Vector3 from, Vector3 to)
		{
			float distance = Vector3.Distance (from, to);
			// Moves of 10 units or less keep current instances.
			if (distance > 10f) {
				ClearActiveEffects ();
			}
		}

		private void Increment (RegionEffect effect)
		{
			RegionEffectData data;
			if (!ActiveEffectData.TryGetValue (effect.Name, out data)) {
				return;
			}
			data.CountAlive += 1;
			data.LastSpawnAt = Time.time;
			data.NextSpawnAt = NextSpawnTime (effect.MinWaitTime, effect.MaxWaitTime);
		}

		private void Decrement (string id)
		{
			RegionEffectData data;
			if (!ActiveEffectData.TryGetValue (id, out data)) {
				return;
			}
			data.CountAlive -= 1;
		}

		private float NextSpawnTime (float min, float max)
		{
			// Example: at time 50 with min 20, max 60 and a draw of 0.25, the next spawn is 50 +
			// 20 + 40 × 0.25 = 80.
			return Time.time + min + (max - min) * GameManager.Instance.Random.NextFloat ();
		}
	}
}
