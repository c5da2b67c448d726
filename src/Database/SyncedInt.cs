using System;
using Newtonsoft.Json;

namespace IXNOREN.Database
{
    /// <summary>
    /// Wraps an 'int' so that it can be used in the SyncedCollection
    /// </summary>
    public sealed class SyncedInt : SyncedVar<int>
    {
        public SyncedInt() : base(0) { }

        public override void Set(object o)
        {
            // Throws when the value is outside the int range.
            InternalValue = Convert.ToInt32(o);
        }
    }
}
