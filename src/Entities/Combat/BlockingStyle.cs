/*
 * How a block is made: unarmed, with a shield, or with a one- or two-handed weapon.
 */
using UnityEngine;

namespace IXNOREN.Entities.Combat
{
    public enum BlockingStyle
    {
        None,
        Unarmed,
        Shield,
        Weapon1H,
        Weapon2H
    }
}
