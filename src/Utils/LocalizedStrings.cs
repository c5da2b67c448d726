/*
 * Loads a table of strings keyed by LocalizedStringKey from a JSON text resource and looks them
 * up. Keys absent from the table return MissingString. Only an English sheet exists, and GetSheet
 * returns it whatever CurrentLocale is set to.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

namespace IXNOREN.Utils
{
    public sealed class LocalizedStrings
    {
        [JsonIgnore]
        public Locale CurrentLocale { get; set; }

        public static readonly string AssetPath = "Text/LocalizedStrings";
        public string MissingString { get; } = "MISSING STRING";

        /// <summary>
        /// The field is private but filled from the JSON object named "EN" through the JsonProperty
        /// attribute.
        /// </summary>
        [JsonProperty("EN")]
        private Dictionary<LocalizedStringKey, string> SheetEN = new Dictionary<LocalizedStringKey, string>();

        /// <summary>
        /// When the asset is missing or parsing throws, an empty instance is returned, so every
        /// lookup then gives MissingString.
        /// </summary>
        public static LocalizedStrings TryLoad()
        {
            try
            {
                var file = Resources.Load(AssetPath) as TextAsset;
                if (file != null)
                    return JsonConvert.DeserializeObject<LocalizedStrings>(file.text);
            }
            catch (System.Exception e)
            {
                Logger.CatchMessage(e, $"Caught exception while attempting to load '{AssetPath}.json'");
            }

            return new LocalizedStrings();
        }

        public string GetString(LocalizedStringKey key)
        {
            if (GetSheet(CurrentLocale).TryGetValue(key, out string localizedString))
                return localizedString;

            return MissingString;
        }

        private Dictionary<LocalizedStringKey, string> GetSheet(Locale locale)
        {
            return SheetEN;
        }
    }
}
