using UnityEngine;

using IXNOREN.Utils;

namespace IXNOREN.World
{
    /// <summary>
    /// Discovers weather definitions and parameters as a set of prefabs with a <see cref="WeatherProfile"/>.
    /// </summary>
    public sealed class WeatherProfileManager : IXNORENBehaviour, ISystemManager
    {
        /// <summary>
        /// Dictionary of weather profiles.
        /// </summary>
        public WeatherProfileDictionary WeatherDictionary { get; } = new WeatherProfileDictionary();
        
        /// <summary>Determines if the weather dictionary has been prepopulated and is thus prepared.</summary>
        public bool IsReady => WeatherDictionary?.Ready ?? false;
        
        /// <summary>
        /// Only starts population. Mappings are assigned later, in Update, once loading completes,
        /// so IsReady can stay false after this returns true.
        /// </summary>
        public bool Initialize()
        {
            WeatherDictionary.Populate();
            return true;
        }
        
        public void PostInitialize() { }
        
        /// <summary>
        /// Unloads all dictionary resources.
        /// </summary>
        public bool Shutdown()
        {
            WeatherDictionary.UnloadAll();
            return true;
        }
        
        private void Update()
        {
            // Polled every frame. AssignMappings runs on each frame whose status reads
            // LoadingComplete.
            if (WeatherDictionary.Status == ResourceMapStatus.LoadingComplete)
                WeatherDictionary.AssignMappings();
        }
    }
}
