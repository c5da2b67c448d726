/*
 * Keeps a table, filled once on first use, that pairs each declared EntitySet member with the
 * label Entities_ plus its name.
 */
using IXNOREN.Entities;
using System.Collections.Generic;

namespace IXNOREN.Utils.Addressable.Labels {

    public static class Entities {

        static readonly Dictionary<EntitySet, string> Labels;

        static Entities () {
            var enumValues = (EntitySet[])System.Enum.GetValues(typeof(EntitySet));
            Labels = new Dictionary<EntitySet, string>();

            foreach (var enumValue in enumValues) {
                Labels.Add(enumValue, $"Entities_{enumValue}");
            }
        }

        public static string Get (EntitySet set) {
            // Null is returned when the value has no declared member.
            return Labels.ContainsKey (set) ? Labels[set] : null;
        }
    }

}
