// Stand-in for URP's Vignette volume override: its intensity (0 to 1); plain, it darkens nothing.
namespace UnityEngine.Rendering.Universal
{
    /// <summary>
    /// The vignette settings of a volume profile; only the intensity is kept.
    /// </summary>
    public sealed class Vignette : VolumeComponent
    {
        public ClampedFloatParameter intensity = new ClampedFloatParameter(0f, 0f, 1f);
    }
}
