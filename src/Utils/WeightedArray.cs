using System;
using System.Collections.Generic;

namespace IXNOREN.Utils
{
    /// <summary>
    /// Picks items at random in proportion to integer weights taken once, when it is built. A
    /// zeroWeight above 0 adds a chance of picking nothing: with items weighing 1 and 2 and a
    /// zeroWeight of 1, nothing comes up a quarter of the time. Items of weight 0 or less are never
    /// picked.
    /// </summary>
    public sealed class WeightedArray<T>
    {
        private readonly List<T> Items = new List<T>();

        /// <summary>
        /// Running totals: item i is picked for a roll below CumulativeWeights[i] and not below the
        /// one before it.
        /// </summary>
        private readonly List<int> CumulativeWeights = new List<int>();

        /// <summary>
        /// The sum of the item weights and the zero weight.
        /// </summary>
        public int TotalWeight { get; }

        public WeightedArray(IEnumerable<T> items, Func<T, int> weight, int zeroWeight = 0)
        {
            int total = 0;

            if (items != null)
            {
                foreach (T item in items)
                {
                    int itemWeight = weight(item);

                    if (itemWeight <= 0)
                    {
                        continue;
                    }

                    total += itemWeight;
                    Items.Add(item);
                    CumulativeWeights.Add(total);
                }
            }

            TotalWeight = total + Math.Max(0, zeroWeight);
        }

        /// <summary>
        /// A weighted pick, or default (null for classes) when the zero weight comes up or nothing
        /// can be picked.
        /// </summary>
        public T GetRandomItem(System.Random rng)
        {
            if (TotalWeight <= 0)
            {
                return default;
            }

            int roll = rng.Next(TotalWeight);

            for (int i = 0; i < CumulativeWeights.Count; i++)
            {
                if (roll < CumulativeWeights[i])
                {
                    return Items[i];
                }
            }

            return default;
        }
    }
}
