/*
 * Drives an ability dictionary through the ISystemManager lifecycle: Initialize calls Populate,
 * Shutdown calls UnloadAll, and IsReady reads the dictionary's Ready flag, falling back to false
 * when the dictionary is null.
 */
using UnityEngine;

namespace IXNOREN.Abilities
{
    public sealed class AbilityManager : IXNORENBehaviour, ISystemManager
    {
        private AbilityDictionary abilityDictionary = new();
        
        public AbilityDictionary AbilityDictionary => abilityDictionary;
        
        public bool IsReady => abilityDictionary?.Ready ?? false;

        public bool Initialize()
        {
            AbilityDictionary.Populate();
            
            return true;
        }

        public void PostInitialize()
        {
        }

        public bool Shutdown()
        {
            AbilityDictionary.UnloadAll();
            
            return true;
        }

        private void Update()
        {
            // Mapping assignment waits until the dictionary reports LoadingComplete; in any other
            // status this call does nothing.
            if (AbilityDictionary.Status == Utils.ResourceMapStatus.LoadingComplete)
            {
                AbilityDictionary.AssignMappings();
            }
        }
    }
}
