using System;
using Newtonsoft.Json;

namespace IXNOREN.Database
{
    /// <summary>
    /// Wraps a 'string' so that it can be used in the SyncedCollection
    /// </summary>
    public sealed class SyncedString : SyncedVar<string>
    {
        /// <summary>
        /// Starts null, so a never-set string serializes as null.
        /// </summary>
        public SyncedString() : base((string)null) { }

        public override void Set(object o)
        {
            // A null input becomes an empty string, not null.
            InternalValue = Convert.ToString(o);
        }
    }
}
