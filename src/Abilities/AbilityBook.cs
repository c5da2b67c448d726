/*
 * Entity behaviour component declared as an IAbilityBook.
 */
using IXNOREN.Entities;

namespace IXNOREN.Abilities
{
    public class AbilityBook : EntityBehaviour, IAbilityBook
    {
        
    }
}
