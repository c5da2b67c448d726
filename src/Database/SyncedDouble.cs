using System;
using Newtonsoft.Json;

namespace IXNOREN.Database
{
    /// <summary>
    /// Wraps a 'double' so that it can be used in the SyncedCollection
    /// </summary>
    public sealed class SyncedDouble : SyncedVar<double>
    {
        /// <summary>
        /// Starts at zero until set or loaded.
        /// </summary>
        public SyncedDouble() : base(0d) { }

        public override void Set(object o)
        {
            InternalValue = Convert.ToDouble(o);
        }
    }
}
