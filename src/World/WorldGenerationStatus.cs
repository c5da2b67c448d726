/*
 * World generation progress: not started, generating or complete, with NotStarted as the default.
 */
using MessagePack;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Rendering;
using IXNOREN.Audio;
using IXNOREN.Utils;

namespace IXNOREN.World
{
    public enum WorldGenerationStatus
    {
        NotStarted,
        Generating,
        Complete
    }
}
