using System.Collections;
using System.Collections.Generic;

namespace IXNOREN.Database
{
    /// <summary>
    /// Wraps a 'List of ints' so that it can be used in the SyncedCollection
    /// </summary>
    public sealed class SyncedListInt : SyncedList<int>
    {
        /// <summary>
        /// Non-enumerable input is ignored and the previous list is kept.
        /// </summary>
        public override void Set(object o)
        {
            if (o is IEnumerable enumerable)
            {
                var intval = new List<int>();
                foreach (var val in enumerable)
                {
                    // Each element is converted on its own; one value outside the int range
                    // throws.
                    intval.Add(System.Convert.ToInt32(val));
                }
                InternalValue = intval;
            }
        }
    }
}
