/*
 * Loads the weather profile prefabs found under the WeatherProfiles label and indexes each one by
 * its lower-cased Id and in a list sorted by MinimumStormIntensity. PopulateResources starts the
 * loading, and AssignMappingFromResource is then called for each loaded resource to fill both
 * indexes. Lookups by Id are case-insensitive, lookups by storm intensity walk the sorted list,
 * and both call Refresh on the entry they return.
 */
using System.Collections.Generic;
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.World
{
    // A setup class that takes prefabs labeled as WeatherProfiles, mapping them to a lower-case string key.
    public sealed class WeatherProfileDictionary : ResourceMapBase<GameObject>
    {
        private const string WeatherProfilesLabel = "WeatherProfiles";

        private Dictionary<string, WeatherProfileDictionaryData> Profiles = new Dictionary<string, WeatherProfileDictionaryData>();
        private List<WeatherProfileDictionaryData> ProfilesByStormIntensityAscending = new List<WeatherProfileDictionaryData>();

        protected override void PopulateResources()
        {
            Profiles = new Dictionary<string, WeatherProfileDictionaryData>();
            Resources = new SimpleAddressableCollection<GameObject>(WeatherProfilesLabel);
            Resources.Prepare();
        }

        protected override bool AssignMappingFromResource(AddressableResource<GameObject> resource)
        {
            var profile = resource.GetGameObject()?.GetComponent<WeatherProfile>();
            // Resources with no WeatherProfile component or with an empty Id are rejected.
            if (string.IsNullOrEmpty(profile?.Id)) { return false; }
            var entry = new WeatherProfileDictionaryData
            {
                Profile = profile,
                PrefabResource = resource,
                MinimumStormIntensity = profile.MinimumStormIntensity
            };
            var key = profile.Id.ToLower(); 
            // Ids that differ only in case collide; the first one loaded is kept and later ones
            // are logged and rejected.
            if (Profiles.ContainsKey(key))
            {
                Logger.Error($"Duplicate key '{key}' specified in Weather Profile Dictionary."); 
                return false;
            }
            Profiles[key] = entry; 
            var index = 0;
            // Insertion keeps the list ascending and stable: the new entry goes before the first
            // strictly greater value, so a new 0.5 into [0, 0.5, 0.8] lands at index 2, after the
            // existing 0.5.
            for (; index < ProfilesByStormIntensityAscending.Count; index++)
            {
                if (ProfilesByStormIntensityAscending[index].MinimumStormIntensity > entry.MinimumStormIntensity) { break; }
            }
            if (index < ProfilesByStormIntensityAscending.Count)
            {
                ProfilesByStormIntensityAscending.Insert(index, entry);
            } 
            else 
            {
                ProfilesByStormIntensityAscending.Add(entry);
            }
            return true;
        }

        // Return the profile prefab that matches the weather key, if it exists
        public WeatherProfile GetProfile(string profileId)
        {
            return GetMetadata(profileId)?.Profile;
        }
        
        // Return the profile metadata that matches the weather key, if it exists
        public WeatherProfileDictionaryData GetMetadata(string profileId)
        {
            // A null or empty id returns null instead of throwing.
            var key = profileId?.ToLower();
            if (string.IsNullOrEmpty(key) || !Profiles.ContainsKey(key)) { return null; }
            var profile = Profiles[key];
            profile.Refresh();
            return profile;
        }

        // Given a storm intensity, find the profile with the highest minimum intensity not above it, or null if none qualifies
        public WeatherProfile GetProfileByStormIntensity(float stormIntensity)
        {
            // Values that MathUtils.Between01 rejects return null.
            if (!MathUtils.Between01(stormIntensity)) { return null; }
            WeatherProfileDictionaryData bestProfile = null;
            foreach (var entry in ProfilesByStormIntensityAscending)
            {
                // E.g. with minimums [0, 0.3, 0.7], intensity 0.5 returns the 0.3 profile and
                // exactly 0.7 returns the 0.7 profile; if the lowest minimum is 0.2, intensity 0.1
                // returns null. Among equal minimums the last one loaded wins.
                if (entry.MinimumStormIntensity > stormIntensity) { break; }
                bestProfile = entry;
            }
            bestProfile?.Refresh();
            return bestProfile?.Profile;
        }
    }
}
