using UnityEngine;

using IXNOREN.Utils;

namespace IXNOREN.World
{
    /// <summary>
    /// Represents key value pairs of weather profile ids to prefab resource names.
    /// </summary>
    public sealed class WeatherProfileDictionaryData : IResourceDictionaryData
    {
        /// <summary>
        /// Resulting profile from instantiating <see cref="PrefabResource"/> when <see cref="Refresh"/> is called.
        /// </summary>
        public WeatherProfile Profile;

        /// <summary>
        /// Reference to the resource from which to instantiate, which yields the weather profile prefab.
        /// </summary>
        public AddressableResource<GameObject> PrefabResource;
        
        /// <summary>
        /// The minimum storm intensity required to "catch" this profile when looking up profile by storm intensity.
        /// </summary>
        public float MinimumStormIntensity;

        /// <summary>
        /// Loads the profile prefab and caches its profile and minimum storm intensity; returns
        /// whether the resource is ready, so callers can poll it until it reports true.
        /// </summary>
        public bool Refresh()
        {
            if (PrefabResource == null)
                return false;

            // While the resource is not ready, the profile is re-fetched on every call. Once it is
            // ready, the cached values are kept as they are.
            if (!PrefabResource.Ready)
            {
                var prefab = PrefabResource.GetGameObject();
                Profile = prefab?.GetComponent<WeatherProfile>();
                // Falls back to 10 when no profile component is found.
                MinimumStormIntensity = Profile?.MinimumStormIntensity ?? 10f;
            }
                    
            return PrefabResource.Ready;
        }
    }
}
