/*
 * Plain data record for one ability: id, display name, icon, flavor text, cooldown, TriggersGcd
 * flag and owning AbilitySet.
 */
using UnityEngine;

namespace IXNOREN.Abilities
{
    public class AbilityDescriptor
    {
        public string Id;
        
        public string Name;
        
        public Texture2D Icon;
        
        public string Flavor;

        public float Cooldown;
        
        public bool TriggersGcd;

        public AbilitySet Set;
    }
}
