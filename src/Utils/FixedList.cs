/*
 * Slots live in two parallel lists, Elements and Occupied, which always have the same length, and
 * Count tracks occupied slots only. Add reuses the first run of free slots long enough for the
 * whole batch, otherwise appends, and returns the first index. Remove frees slots in place by
 * writing the default value, so surviving indices stay valid until Clear.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace IXNOREN.Utils
{
    /// <summary>
    /// A specialized list implementation in which elements are never removed.
    /// This allows elements to be removed and added without the concern of invalidating any indices stored by the user.
    /// Useful for storing entities which need to passed out for other classes to reference.
    /// </summary>
    public class FixedList<T>
    {
        public int Count { get; private set; }
        private T Default;
        private List<T> Elements = new List<T>();
        private List<bool> Occupied = new List<bool>();

        /// <summary>
        /// Starts with initialCapacity free slots already present, so the first Adds fill indices
        /// from 0 rather than appending.
        /// </summary>
        public FixedList(int initialCapacity = 128, T defaultValue = default(T))
        {
            Default = defaultValue;
            Elements.Capacity = initialCapacity;
            Occupied.Capacity = initialCapacity;
            for (var i = 0; i < initialCapacity; ++i) 
            {
                Elements.Add(Default);
                Occupied.Add(false);
            }
        }

        /// <summary>
        /// Non-null items become occupied slots and nulls become free ones; for value types every
        /// item counts as occupied.
        /// </summary>
        public FixedList(List<T> data, T defaultValue = default(T))
        {
            Default = defaultValue;
            Elements.Capacity = data.Count;
            Occupied.Capacity = data.Count;
            for (var i = 0; i < data.Count; ++i)
            {
                Elements.Add(data[i]);
                Occupied.Add(data[i] != null);
                if (data[i] != null) { ++Count; }
            }
        }

        /// <summary>
        /// Reading a free or out-of-range slot returns the default value, and writing one is
        /// ignored, so the setter cannot occupy a slot; use Add for that.
        /// </summary>
        public T this[int index]
        {
            get
            {
                return OccupiedIndex(index) ? Elements[index] : Default;
            }
            set
            {
                if (OccupiedIndex(index)) { Elements[index] = value; };
            }
        }

        public bool OccupiedIndex(int index) 
        {
            return (index >= 0) && (index < Occupied.Count) && (index < Elements.Count) && Occupied[index];
        }

        /// <summary>
        /// With preserveEmpty, free slots are kept as default placeholders, so list positions match
        /// slot indices.
        /// </summary>
        public List<T> ToList(bool preserveEmpty)
        {
            var list = new List<T>(Count);
             for (var i = 0; i < Occupied.Count; ++i)
            {
                if (preserveEmpty || Occupied[i])
                {
                    list.Add(Elements[i]);
                }
            }
            return list;
        }

        /// <summary>
        /// With Occupied [T, F, F, T, F], adding two items finds the run at 1 and returns 1; adding
        /// three finds no run of three and appends at 5. The scan stops as soon as a run is long
        /// enough. An empty call returns 0 and adds nothing.
        /// </summary>
        public int Add(params T[] elements)
        {
            var emptySlots = Occupied.Count - Count;
            if (elements.Length <= emptySlots)
            {
                var remainingCapacity = 0;
                var startIndex = 0;
                for (var i = 0; (i < Occupied.Count) && (remainingCapacity < elements.Length); ++i)
                {
                    if (!Occupied[i])
                    {
                        if (remainingCapacity == 0) { startIndex = i; }
                        ++remainingCapacity;
                    }
                    else
                    {
                        remainingCapacity = 0;
                    }
                }

                if (remainingCapacity >= elements.Length)
                {
                    for (var i = 0; i < elements.Length; ++i)
                    {
                        Insert(startIndex + i, elements[i]);
                    }
                    return startIndex;
                }
            }
            return Push(elements);
        }

        /// <summary>
        /// Free or out-of-range indices are skipped, so repeating an index frees it only once.
        /// </summary>
        public void Remove(params int[] indices)
        {
            foreach (var index in indices)
            {
                if (OccupiedIndex(index))
                {
                    Elements[index] = Default;
                    Occupied[index] = false;
                    --Count;
                }
            }
        }

        /// <summary>
        /// Drops every slot, so later Adds start again at index 0 and any index handed out earlier
        /// no longer refers to its element.
        /// </summary>
        public void Clear()
        {
            Elements.Clear();
            Occupied.Clear();
            Count = 0;
        }

        private int Push(params T[] elements)
        {
            var firstIndex = Elements.Count;
            foreach (T element in elements)
            {
                Elements.Add(element);
                Occupied.Add(true);
                ++Count;
            }
            return firstIndex;
        }

        private void Insert(int index, T element)
        {
            Elements[index] = element;
            Occupied[index] = true;
            ++Count;
        }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(Elements);
        }
    }
}
