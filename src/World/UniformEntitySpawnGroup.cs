/*
 * Holds a weighted list of entity spawn entries and draws from it by weighted random pick. Prepare
 * builds the weighted array from the entries' SpawnWeight values, and GetRandomSpawn returns null
 * until that has run. The chances display rebuilds the array itself and writes each entry's share
 * of the total weight as text, highest first.
 */
using System;
using System.Collections.Generic;
using IXNOREN.Utils;
using UnityEngine;
using Sirenix.Serialization;

namespace IXNOREN.World
{
    public class UniformEntitySpawnGroup : IRegionEntitySpawnGroup
    {
        [OdinSerialize]
        public List<RegionEntitySpawnData> EntitySpawns = new List<RegionEntitySpawnData>();

        public int MaxSpawns = 1;

        [OdinSerialize]
        public float MinSpawnDistance = 1f;

        [OdinSerialize]
        public float MaxSpawnDistance = 10f;

        [OdinSerialize]
        public Vector2 MinMaxSlope = new Vector2(0f, 45f);

        public bool LimitSpawnCount;

		[TextArea(minLines: 0, maxLines: 10)]
		public string SpawnChancesDisplay;

		private WeightedArray<RegionEntitySpawnData> WeightedSpawnArray;

        public void Prepare()
        {
            RebuildSpawnArray();
        }

        public RegionEntitySpawnData GetRandomSpawn(System.Random rng)
        {
            return WeightedSpawnArray?.GetRandomItem(rng);
        }

        private void RebuildSpawnArray()
        {
            WeightedSpawnArray = new WeightedArray<RegionEntitySpawnData>(EntitySpawns, d => d.SpawnWeight, 0);
        }

		private void UpdateSpawnChancesDisplay()
		{
			RebuildSpawnArray();

			SpawnChancesDisplay = string.Empty;

			float totalWeight = WeightedSpawnArray.TotalWeight;

			var weightPercentList = new List<(float, string)>();

            foreach (var spawn in EntitySpawns)
            {
				// Each entry's share of the total as a clamped percentage; with TotalWeight 4, a
				// weight of 3 shows 75.00%.
				var percent = Mathf.Clamp01(spawn.SpawnWeight / totalWeight) * 100f;
                weightPercentList.Add((percent, spawn.EntityId));
            }

			// Sorts by percentage, highest first.
			weightPercentList.Sort((a, b) => a.Item1 > b.Item1 ? -1 : 1);

            foreach (var w in weightPercentList)
            {
				SpawnChancesDisplay += $"{w.Item1:n2}%\t\t{w.Item2}\n";
			}

			// The last line gives the share one unit of weight adds; with TotalWeight 4 that is
			// 25.00%.
			SpawnChancesDisplay += $"\n1 weight = {(1f / totalWeight * 100f):n2}%";
		}
	}
}
