/*
 * Life stages of an entity, in order: alive, dying, dead.
 */
using IXNOREN.Utils;

namespace IXNOREN.Entities
{
    public enum EntityLifeState
    {
        Alive,
        Dying,
        Dead
    }
}
