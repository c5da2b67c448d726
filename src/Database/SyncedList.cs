/*
 * Base for synced vars whose value is a List<T>. Each editing method changes the current list and
 * then, unless told not to, alerts the owning collection so it becomes dirty. Subclasses supply
 * Set, which turns a deserialised value into a new list.
 */
using System.Collections.Generic;
using IXNOREN.Utils;

namespace IXNOREN.Database
{
    /// <summary>
    /// Wraps a 'System.Collections.Generic.List of type T' so that it can be used in the SyncedCollection
    /// </summary>
    public abstract class SyncedList<T> : SyncedVar<List<T>>
    {
        /// <summary>
        /// Reads InternalValue on every access, so edits after Set replaces the list go to the new
        /// list.
        /// </summary>
        private List<T> Internal => (List<T>)InternalValue;     // Shortcut

        /// <summary>
        /// The id starts as null and is normally assigned when the var is tracked by reflection.
        /// </summary>
        public SyncedList() : base(null, new List<T>()) { }

        public void SetAt(int index, T value, bool alertChange = true)
        {
            // An index at or beyond Count is ignored without any alert.
            if (Internal != null && index < Internal.Count)
            {
                Internal[index] = value;
                if (alertChange)
                {
                    // Does nothing when the var has no Collection. Passing false for alertChange
                    // lets a caller make several edits and alert once.
                    Collection?.AlertChange(this);
                }
            }
        }

        public void Add(T value, bool alertChange = true)
        {
            if (Internal != null)
            {
                Internal.Add(value);
                if (alertChange)
                {
                    Collection?.AlertChange(this);
                }
            }
        }

        public void Insert(int index, T value, bool alertChange = true)
        {
            if (Internal != null)
            {
                // No range check is made here; List.Insert accepts index values from 0 to Count.
                Internal.Insert(index, value);
                if (alertChange)
                {
                    Collection?.AlertChange(this);
                }
            }
        }

        public void RemoveAt(int index, T value, bool alertChange = true)
        {
            if (Internal != null)
            {
                Internal.RemoveAt(index);
                if (alertChange)
                {
                    Collection?.AlertChange(this);
                }
            }
        }

        public void Fill(T value, int count, bool alertChange = true)
        {
            if (Internal != null)
            {
                CollectionUtils.Fill(Internal, value, count);
                if (alertChange)
                {
                    Collection?.AlertChange(this);
                }
            }
        }
    }
}
