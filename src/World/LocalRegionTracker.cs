/*
 * Samples the region map at 25 ground points around a position and merges the samples into one
 * weighted entry per region name. OnUpdate reads the player's position. When the player has moved
 * at least one unit in XZ, it rebuilds the shared PlayerRegionInfluences list through
 * PopulateLocalRegionInfluences, which passes each sample to FindLocalRegionAt and then normalizes
 * the totals. GetLocalRegionsAt runs the same sampling into a new list for any position.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.World
{
	/// <summary>
	/// One region's share of the sampled points: its summed sample weights, that sum as a fraction
	/// of all weights, its sample offsets and a direction built from them.
	/// </summary>
	public sealed class LocalRegionInfluence
	{
		public RegionDescriptor Region;
		public float LocalWeight;
		public float LocalInfluence;
		public List<Vector3> Vectors = new List<Vector3> ();
		public Vector3 AverageDirection = Vector3.zero;
	}

	public sealed class LocalRegionTracker
	{
		/// <summary>
		/// Cleared and refilled in place on each rebuild, so a list obtained from GetLocalRegions
		/// shows the new contents.
		/// </summary>
		private List<LocalRegionInfluence> PlayerRegionInfluences = new List<LocalRegionInfluence> ();

		private Arda World;
		public bool HasUpdated { get; private set; }
		/// <summary>
		/// Starts at the origin, so the first OnUpdate rebuilds unless the player stands within one
		/// unit of (0, 0) in XZ.
		/// </summary>
		private Vector3 LastPlayerPosition;

		private const float NearDistance = 1f;
		private const float MediumDistance = 8f;
		private const float FarDistance = 16f;
		
		private const float AtWeight = 8f;
		private const float NearWeight = 4f;
		private const float MediumWeight = 2f;
		private const float FarWeight = 1f;
		/// <summary>
		/// Sum of every sample weight: 8 for the center, plus eight near samples at 4, eight medium
		/// at 2 and eight far at 1. That gives 8 + 32 + 16 + 8 = 64, so LocalInfluence over all
		/// entries adds up to 1.
		/// </summary>
		private const float TotalWeight = 64f;

		public LocalRegionTracker (Arda world)
		{
			World = world;
		}

		public void OnUpdate ()
		{
			Vector3 playerPosition = GameManager.Instance.PlayerData.PlayerGo.transform.position;
			
			// Only re-calculate if the player moved far enough
			if (MathUtils.DistanceSq (playerPosition.x, playerPosition.z, LastPlayerPosition.x, LastPlayerPosition.z) < NearDistance) {
				HasUpdated = false;
				return;
			}

			// Only a rebuild moves the stored position, so small steps accumulate until they reach
			// one unit from the last rebuild.
			LastPlayerPosition = playerPosition;
			PopulateLocalRegionInfluences (
				PlayerRegionInfluences,
				playerPosition.x,
				playerPosition.z
			);
			HasUpdated = true;
		}

		private void PopulateLocalRegionInfluences (
			List<LocalRegionInfluence> regionInfluences,
			float x,
			float z
			)
		{
			regionInfluences.Clear ();
			Dictionary<string, LocalRegionInfluence> localMap = new Dictionary<string, LocalRegionInfluence> ();

			FindLocalRegionAt (localMap, x, z, x, z, AtWeight);
			
			// Near
			FindLocalRegionAt (localMap, x - 1f, z - 1f, x, z, NearWeight); // SW
			FindLocalRegionAt (localMap, x, z - 1f, x, z, NearWeight); 		// S
			FindLocalRegionAt (localMap, x + 1f, z - 1f, x, z, NearWeight);	// SE
			FindLocalRegionAt (localMap, x - 1f, z, x, z, NearWeight);		// W
			FindLocalRegionAt (localMap, x + 1f, z, x, z, NearWeight);		// E
			FindLocalRegionAt (localMap, x - 1f, z + 1f, x, z, NearWeight);	// NW
			FindLocalRegionAt (localMap, x, z + 1f, x, z, NearWeight);		// N
			FindLocalRegionAt (localMap, x + 1f, z + 1f, x, z, NearWeight);	// NE

			// Medium
			FindLocalRegionAt (localMap, x - 8f, z - 8f, x, z, MediumWeight); // SW
			FindLocalRegionAt (localMap, x, z - 8f, x, z, MediumWeight); 	  // S
			FindLocalRegionAt (localMap, x + 8f, z - 8f, x, z, MediumWeight); // SE
			FindLocalRegionAt (localMap, x - 8f, z, x, z, MediumWeight);	  // W
			FindLocalRegionAt (localMap, x + 8f, z, x, z, MediumWeight);	  // E
			FindLocalRegionAt (localMap, x - 8f, z + 8f, x, z, MediumWeight); // NW
			FindLocalRegionAt (localMap, x, z + 8f, x, z, MediumWeight);	  // N
			FindLocalRegionAt (localMap, x + 8f, z + 8f, x, z, MediumWeight); // NE

			// Far
			FindLocalRegionAt (localMap, x - FarDistance, z - FarDistance, x, z, FarWeight); // SW
			FindLocalRegionAt (localMap, x, z - FarDistance, x, z, FarWeight); 	 // S
			FindLocalRegionAt (localMap, x + FarDistance, z - FarDistance, x, z, FarWeight); // SE
			FindLocalRegionAt (localMap, x - FarDistance, z, x, z, FarWeight);	 // W
			FindLocalRegionAt (localMap, x + FarDistance, z, x, z, FarWeight);	 // E
			FindLocalRegionAt (localMap, x - FarDistance, z + FarDistance, x, z, FarWeight); // NW
			FindLocalRegionAt (localMap, x, z + FarDistance, x, z, FarWeight);	 // N
			FindLocalRegionAt (localMap, x + FarDistance, z + FarDistance, x, z, FarWeight); // NE

			// Create influence list
			regionInfluences.AddRange (localMap.Values.ToList ());

			// Normalize the data
			foreach (LocalRegionInfluence localRegion in regionInfluences) {
				// Example: a region hit by the center and three near samples has weight 8 + 3 × 4
				// = 20, giving 20 / 64 = 0.3125.
				localRegion.LocalInfluence = localRegion.LocalWeight / TotalWeight;
				// Average the direction
				localRegion.AverageDirection = localRegion.AverageDirection.normalized.xnz ();
			}
		}

		private void FindLocalRegionAt (
			Dictionary<string, LocalRegionInfluence> localMap,
			float x,
			float z,
			float originX,
			float originZ,
			float weight
			)
		{
			// The int casts truncate toward zero, so x = -0.5 and x = 0.5 both read column 0.
			RegionDescriptor region = World.RegionMap.GetRegionAt ((int) x, (int) z);
			LocalRegionInfluence localRegion;

			// Entries are keyed by the descriptor's Name, so descriptors with equal names merge
			// into one entry.
			if (!localMap.TryGetValue (region.Name, out localRegion)) {
				localRegion = new LocalRegionInfluence {
					Region = region,
					Vectors = new List<Vector3> ()
				};
				localMap [region.Name] = localRegion;
			}

			Vector3 direction = new Vector3 (x - originX, 0, z - originZ);
			// The sample weight becomes the Y component before normalizing. Near samples (offset
			// 1, weight 4) therefore give mostly vertical unit vectors, and far ones (offset 16,
			// weight 1) mostly horizontal ones. The center's zero offset yields straight up.
			Vector3 weightedDirection = direction.AddY (weight).normalized;

			localRegion.Vectors.Add (direction.xnz ());
			localRegion.AverageDirection += weightedDirection;
			localRegion.LocalWeight += weight;
		}

		public List<LocalRegionInfluence> GetLocalRegions ()
		{
			return PlayerRegionInfluences;
		}

		public List<LocalRegionInfluence> GetLocalRegionsAt (Vector3 position)
		{
			return GetLocalRegionsAt (position.x, position.z);
		}

		/// <summary>
		/// Builds an independent list and leaves the cached list, LastPlayerPosition and HasUpdated
		/// untouched.
		/// </summary>
		public List<LocalRegionInfluence> GetLocalRegionsAt (float x, float z)
		{
			List<LocalRegionInfluence> localRegionInfluences = new List<LocalRegionInfluence> ();
			PopulateLocalRegionInfluences (localRegionInfluences, x, z);
			return localRegionInfluences;
		}
	}
}
