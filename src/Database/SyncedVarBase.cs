using System;

namespace IXNOREN.Database
{
    /// <summary>
    /// Base type for SyncedVars
    /// </summary>
    public abstract class SyncedVarBase
    {
        public bool WasLoaded;
        public Action OnValueLoaded;

        /// <summary>
        /// An id given to the constructor is lower-cased, but an Id set later keeps its case.
        /// </summary>
        public string Id { get; set; }                      // NOTE: Holds onto it's id in memory to avoid having to reserialize it for lookup
        public object InternalValue { get; protected set; } // A persistent version of a value
        public SyncedCollection Collection { get; set; }    // Tracking information about the collection
        /// <summary>
        /// Nothing here assigns this; it stays 0 unless set elsewhere.
        /// </summary>
        public int CollectionIndex { get; set; }            // Index in the track order

        protected SyncedVarBase(string id, object internalValue)
        {
            Id = id?.ToLower();
            InternalValue = internalValue;
        }

        /// <summary>
        /// Sets the internal value
        /// </summary>
        public virtual void Set(object o)
        {
            // Stores the value as is; subclasses convert it to their own type.
            InternalValue = o;
        }
    }
}
