using System;
using Newtonsoft.Json;

namespace IXNOREN.Database
{
    /// <summary>
    /// Wraps a boolean so that it can be used in the SyncedCollection
    /// </summary>
    public sealed class SyncedBool : SyncedVar<bool>
    {
        /// <summary>
        /// Starts false until set or loaded.
        /// </summary>
        public SyncedBool() : base(false) { }

        public override void Set(object o)
        {
            // Accepts any value Convert.ToBoolean understands; null gives false.
            InternalValue = Convert.ToBoolean(o);
        }
    }
}
