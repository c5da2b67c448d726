/*
 * Any-of and all-of membership tests on a HashSet; a null set or a null argument array makes both
 * return false.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXNOREN.Utils
{
    public static class HashSetExtensions
    {
        public static bool ContainsOne<T>(this HashSet<T> self, params T[] objects)
        {
            if ((self == null) || (objects == null)) { return false; }
            foreach(var key in objects)
            {
                if (self.Contains(key)) { return true; }
            }
            return false;
        }

        /// <summary>
        /// An empty argument list returns true here, while ContainsOne returns false for it.
        /// </summary>
        public static bool ContainsAll<T>(this HashSet<T> self, params T[] objects)
        {
            if ((self == null) || (objects == null)) { return false; }
            foreach(var key in objects)
            {
                if (!self.Contains(key)) { return false; }
            }
            return true;
        }

    }
}
