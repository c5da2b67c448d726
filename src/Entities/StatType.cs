/*
 * Kinds of entity stat: health and stamina.
 */
using IXNOREN.Utils;
using UnityEngine;

namespace IXNOREN.Entities
{
    public enum StatType
    {
        Health,
        Stamina
    }
}
