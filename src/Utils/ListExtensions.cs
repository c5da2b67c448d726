/*
 * List extensions for unordered removal in constant time and for splitting a list into consecutive
 * batches of a fixed size.
 */
using System;
using System.Collections.Generic;

namespace IXNOREN.Utils
{
    public static class ListExtensions
    {
        /// <summary>
        /// Moves the last element into the gap instead of shifting, so order is lost but removal is
        /// O(1); removing the last index also works.
        /// </summary>
        public static T RemoveUnorderedAt<T>(this List<T> list, int index)
        {
            var removedObject = list[index];
            list[index] = list[list.Count - 1];
            list.RemoveAt(list.Count - 1);
            return removedObject;
        }

        public static List<List<T>> Batch<T>(this List<T> self, int batchSize)
        {
            if (batchSize <= 0) { throw new ArgumentException("Batch size must be greater than zero.", nameof(batchSize)); }

            if (batchSize >= self.Count) { return new List<List<T>>(1) { self.GetRange(0, self.Count) }; }

            // Ceiling division: 10 items in batches of 4 give 3 batches, the last holding items 8
            // and 9. Batches are shallow copies made by GetRange.
            var batchCount = ((self.Count - 1) / batchSize) + 1;
            var batchDataList = new List<List<T>>(batchCount);
            var i = 0;
            for (; i < (batchCount - 1); ++i)
            {
                batchDataList.Add(self.GetRange(i * batchSize, batchSize));
            }
            batchDataList.Add(self.GetRange(i * batchSize, self.Count - (i * batchSize)));

            return batchDataList;
        }
    }
}
