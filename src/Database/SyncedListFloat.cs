using System.Collections;
using System.Collections.Generic;

namespace IXNOREN.Database
{
    /// <summary>
    /// Wraps a 'List of floats' so that it can be used in the SyncedCollection
    /// </summary>
    public sealed class SyncedListFloat : SyncedList<float>
    {
        /// <summary>
        /// Non-enumerable input is ignored and the previous list is kept.
        /// </summary>
        public override void Set(object o)
        {
            if (o is IEnumerable enumerable)
            {
                var floatList = new List<float>();
                foreach (var val in enumerable)
                {
                    // json.net will set floating point value in db, but we need floats back
                    floatList.Add((float)System.Convert.ToDouble(val));
                }
                InternalValue = floatList;
            }
        }
    }
}
