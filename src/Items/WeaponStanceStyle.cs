/*
 * Weapon stance: one-handed or two-handed, with OneHanded as the default zero value.
 */
using UnityEngine;

namespace IXNOREN.Items
{
    public enum WeaponStanceStyle
    {
        OneHanded,
        TwoHanded
    }
}
