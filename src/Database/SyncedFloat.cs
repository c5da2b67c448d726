using System;
using Newtonsoft.Json;

namespace IXNOREN.Database
{
    /// <summary>
    /// Wraps a 'float' so that it can be used in the SyncedCollection
    /// </summary>
    public sealed class SyncedFloat : SyncedVar<float>
    {
        /// <summary>
        /// Starts at zero until set or loaded.
        /// </summary>
        public SyncedFloat() : base(0f) { }

        public override void Set(object o)
        {
            // json.net will set floating point value in db, but we need floats back
            InternalValue = (float)Convert.ToDouble(o);
        }
    }
}
