/*
 * Whether a terrain segment is uninitialized or initialized.
 */
using UnityEngine;
using UnityEngine.Rendering;
using IXNOREN.SaveLoad;
using IXNOREN.Utils;

namespace IXNOREN.World
{
    public enum TerrainSegmentType
    {
        Uninitialized,
        Initialized
    }
}
