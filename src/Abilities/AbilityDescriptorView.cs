/*
 * Component that mirrors every AbilityDescriptor field, so ability data can be set on a game
 * object and converted in both directions. ToDescriptor builds a new descriptor on each call, and
 * FromDescriptor overwrites all seven fields. The ability dictionary reads prefab data through
 * ToDescriptor.
 */
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.Abilities
{
    public sealed class AbilityDescriptorView : IXNORENBehaviour
    {
        public string Id;
        
        public string Name;
        
        public Texture2D Icon;
        
        public string Flavor;

        public float Cooldown;
        
        public bool TriggersGcd;

        public AbilitySet Set;

        public AbilityDescriptor ToDescriptor()
        {
            return new AbilityDescriptor
            {
                Id = Id,
                Name = Name,
                Icon = Icon,
                Flavor = Flavor,
                TriggersGcd = TriggersGcd,
                Cooldown = Cooldown,
                Set = Set
            };
        }
        
        /// <summary>
        /// A null descriptor throws here; the Icon texture is shared by reference, not duplicated.
        /// </summary>
        public void FromDescriptor(AbilityDescriptor descriptor)
        {
            Id = descriptor.Id;
            Name = descriptor.Name;
            Icon = descriptor.Icon;
            Flavor = descriptor.Flavor;
            Cooldown = descriptor.Cooldown;
            TriggersGcd = descriptor.TriggersGcd;
            Set = descriptor.Set;
        }
    }
}
