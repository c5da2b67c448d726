/*
 * Precomputes, in the static constructor, a label of the form Buildables_ plus the member name for
 * every declared BuildSet value.
 */
using IXNOREN.Build;
using System.Collections.Generic;

namespace IXNOREN.Utils.Addressable.Labels {

    public static class Buildables {

        static readonly Dictionary<BuildSet, string> Labels;

        static Buildables () {
            var enumValues = (BuildSet[])System.Enum.GetValues(typeof(BuildSet));
            Labels = new Dictionary<BuildSet, string>();

            foreach (var enumValue in enumValues) {
                Labels.Add(enumValue, $"Buildables_{enumValue}");
            }
        }

        public static string Get (BuildSet set) {
            // Null comes back for a value cast from an undeclared integer.
            return Labels.ContainsKey (set) ? Labels[set] : null;
        }
    }

}
