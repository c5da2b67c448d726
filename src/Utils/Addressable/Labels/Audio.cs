/*
 * Builds once, on first use, a table giving each declared AudioSet member the label Audio_ plus
 * its name.
 */
using IXNOREN.Audio;
using System.Collections.Generic;

namespace IXNOREN.Utils.Addressable.Labels {

    public static class Audio {

        static readonly Dictionary<AudioSet, string> Labels;

        static Audio () {
            var enumValues = (AudioSet[])System.Enum.GetValues(typeof(AudioSet));
            Labels = new Dictionary<AudioSet, string>();

            foreach (var enumValue in enumValues) {
                Labels.Add(enumValue, $"Audio_{enumValue}");
            }
        }

        public static string Get (AudioSet set) {
            // Values with no declared member give null instead of throwing.
            return Labels.ContainsKey (set) ? Labels[set] : null;
        }
    }

}
