/*
 * Maps every declared AbilitySet value to a label string, Abilities_ followed by the member's
 * name, built once when the class is first used.
 */
using IXNOREN.Abilities;
using System.Collections.Generic;

namespace IXNOREN.Utils.Addressable.Labels {

    public static class Abilities {

        static readonly Dictionary<AbilitySet, string> Labels;

        static Abilities () {
            var enumValues = (AbilitySet[])System.Enum.GetValues(typeof(AbilitySet));
            Labels = new Dictionary<AbilitySet, string>();

            foreach (var enumValue in enumValues) {
                Labels.Add(enumValue, $"Abilities_{enumValue}");
            }
        }

        public static string Get (AbilitySet set) {
            // A value cast from an undeclared integer returns null.
            return Labels.ContainsKey (set) ? Labels[set] : null;
        }
    }

}
