/*
 * Turns each declared ItemSet member into the label Items_ plus its name, with all labels built
 * once on first use.
 */
using IXNOREN.Items;
using System.Collections.Generic;

namespace IXNOREN.Utils.Addressable.Labels {

    public static class Items {

        static readonly Dictionary<ItemSet, string> Labels;

        static Items () {
            var enumValues = (ItemSet[])System.Enum.GetValues(typeof(ItemSet));
            Labels = new Dictionary<ItemSet, string>();

            foreach (var enumValue in enumValues) {
                Labels.Add(enumValue, $"Items_{enumValue}");
            }
        }

        public static string Get (ItemSet set) {
            // An undeclared value, such as a cast integer, yields null.
            return Labels.ContainsKey (set) ? Labels[set] : null;
        }
    }

}
