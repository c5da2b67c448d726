/*
 * Fill, copy and conversion helpers for arrays, lists and Unity native containers, plus extensions
 * on lists, arrays and dictionaries for null-or-empty checks and bulk edits. The helpers write in
 * place and, apart from the null checks, assume non-null arguments.
 */
using System;
using System.Collections.Generic;
using Unity.Collections;
using Unity.Mathematics;
using UnityEngine;

namespace IXNOREN.Utils
{
    public static class CollectionUtils
    {
        public static void Fill<T>(ref T[] array, T value)
        {
            for (var i = 0; i < array.Length; ++i) { array[i] = value; }
        }

        public static void Fill<T>(ref T[,] array, T value)
        {
            for (var y = 0; y < array.GetLength(1); ++y)
            {
                for (var x = 0; x < array.GetLength(0); ++x) { array[x, y] = value; }
            }
        }

        /// <summary>
        /// A count of -1 keeps the list's current length. The list is cleared and refilled with the
        /// same value, so for a reference type every slot holds one shared instance.
        /// </summary>
        public static void Fill<T>(List<T> list, T value, int count = -1)
        {
            count = (count == -1) ? list.Count : count;
            list.Clear();
            for (var i = 0; i < count; ++i) { list.Add(value); }
        }

        /// <summary>
        /// Like Fill, but constructs a separate instance for each slot.
        /// </summary>
        public static void FillNew<T>(List<T> list, int count = -1) where T : new()
        {
            count = (count == -1) ? list.Count : count;
            list.Clear();
            for (var i = 0; i < count; ++i) { list.Add(new T()); }
        }

        public static void FillNew<T>(T[] array) where T : new()
        {
            for (var i = 0; i < array.Length; ++i) { array[i] = new T(); }
        }

        public static void FillNew<T>(T[,] array) where T : new()
        {
            var sizeX = array.GetLength(0);
            var sizeY = array.GetLength(1);
            for (var y = 0; y < sizeY; ++y)
            {
                for (var x = 0; x < sizeX; ++x) { array[x, y] = new T(); }
            }
        }

        /// <summary>
        /// The destination must reach at least xOffset plus source width and yOffset plus source
        /// height; otherwise the indexer throws partway through, with some cells already written.
        /// </summary>
        public static void Insert<T>(T[,] source, T[,] destination, int xOffset, int yOffset)
        {
            var sizeX = source.GetLength(0);
            var sizeY = source.GetLength(1);
            for (var y = 0; y < sizeY; ++y)
            {
                for (var x = 0; x < sizeX; ++x) { destination[x + xOffset, y + yOffset] = source[x, y]; }
            }
        }

        /// <summary>
        /// Returns a new width × height copy of the window starting at (xOffset, yOffset); the
        /// window must lie inside source.
        /// </summary>
        public static T[,] Extract<T>(T[,] source, int xOffset, int yOffset, int width, int height)
        {
            var destination = new T[width, height];
            for (var y = 0; y < height; ++y)
            {
                for (var x = 0; x < width; ++x) { destination[x, y] = source[x + xOffset, y + yOffset]; }
            }
            return destination;
        }

        /// <summary>
        /// The caller owns the returned NativeArray and must Dispose it as the chosen allocator
        /// requires.
        /// </summary>
        public static NativeArray<float3> VectorListToFloatNativeArray(List<Vector3> source, Allocator allocator)
        {
            var destination = new NativeArray<float3>(source.Count, allocator);
            for (var i = 0; i < source.Count; i++) { destination[i] = new float3(source[i].x, source[i].y, source[i].z); }
            return destination;
        }

        #region Extensions
        public static bool IsNullOrEmpty<T>(this List<T> list)
        {
            return (list == null) || (list.Count == 0);
        }

        public static bool IsNullOrEmpty<T>(this T[] array)
        {
            return (array == null) || (array.Length == 0);
        }

        public static bool IsNullOrEmpty<T, S>(this Dictionary<T, S> dictionary)
        {
            return (dictionary == null) || (dictionary.Count == 0);
        }

        public static void RemoveWhere<K, V>(this Dictionary<K, V> dictionary, Func<K, V, bool> func)
        {
            if (dictionary.IsNullOrEmpty()) { return; }

            // Keys are gathered first and removed after enumeration ends, so the dictionary is not
            // changed while it is being iterated.
            var removal = new List<K>(dictionary.Count);
            foreach (var kv in dictionary)
            {
                if (func(kv.Key, kv.Value)) { removal.Add(kv.Key); }
            }

            foreach (var key in removal)
            {
                dictionary.Remove(key);
            }
        }

        /// <summary>
        /// A count of zero or less adds nothing; the same item reference is added each time.
        /// </summary>
        public static void AddMultiple<T>(this List<T> list, T item, int count)
        {
            for (var i = 0; i < count; ++i) { list.Add(item); }
        }
        #endregion
    }
}
