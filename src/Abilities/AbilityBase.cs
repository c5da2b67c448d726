/*
 * Abstract base type for abilities, exposing a read-only ability descriptor.
 */
using UnityEngine;

namespace IXNOREN.Abilities
{
    public abstract class AbilityBase
    {
        public AbilityDescriptor Descriptor { get; }

        public AbilityBase(string abilityId)
        {
            
        }
    }
}
