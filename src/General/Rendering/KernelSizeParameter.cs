/*
 * Wraps KernelSize as a serializable post-processing parameter override.
 */
namespace IXNOREN.General.Rendering
{
    using UnityEngine.Rendering.PostProcessing;

    [System.Serializable]
    public sealed class KernelSizeParameter : ParameterOverride<KernelSize>
    {
    }
}
