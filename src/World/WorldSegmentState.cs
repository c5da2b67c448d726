/*
 * World segment state: unloaded, held in memory, or deactivated.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Rendering;
using IXNOREN.SaveLoad;
using IXNOREN.Utils;

namespace IXNOREN.World
{
    public enum WorldSegmentState
    {
        Unloaded,
        InMemory,
        Deactivated
    }
}
