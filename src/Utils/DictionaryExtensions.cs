/*
 * Lookup extensions for string-keyed dictionaries: a case-insensitive lookup with fallbacks, and a
 * get-or-default.
 */
using System;
using System.Collections.Generic;

namespace IXNOREN.Utils
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// Tries the exact, lower-case and upper-case keys as direct lookups, then falls back to a
        /// linear ordinal case-insensitive scan. If several keys differ only in case, the scan
        /// returns the first in enumeration order; on failure, value is default.
        /// </summary>
        public static bool TryGetCaseInsensitive<T>(this Dictionary<string, T> dictionary, string key, out T value)
        {
            if (dictionary.TryGetValue(key, out value)) { return true; }
            if (dictionary.TryGetValue(key.ToLower(), out value)) { return true; }
            if (dictionary.TryGetValue(key.ToUpper(), out value)) { return true; }
            foreach (var guid in dictionary.Keys)
            {
                if (String.Equals(key, guid, StringComparison.OrdinalIgnoreCase))
                {
                    value = dictionary[guid];
                    return true;
                }
            }
            return false;
        }

        public static T GetOrDefault<T>(this Dictionary<string, T> dictionary, string key)
        {
            if (dictionary.ContainsKey(key)) { return dictionary[key]; }
            return default;
        }
    }
}
