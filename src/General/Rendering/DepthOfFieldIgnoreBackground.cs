/*
 * Holds the settings of a depth-of-field post-processing effect for the post-processing stack,
 * which registers it under the menu name shown and runs its renderer after the stack. Each field
 * is a parameter that volumes can override and blend; the attributes clamp the values in the
 * inspector.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace IXNOREN.General.Rendering;

[Serializable]
[PostProcess(typeof(DepthOfFieldIgnoreBackgroundRenderer), PostProcessEvent.AfterStack, "IXNOREN/Depth of Field Ignore Background", false)]
public sealed class DepthOfFieldIgnoreBackground : PostProcessEffectSettings
{
  [UnityEngine.Rendering.PostProcessing.Min(0.1f)]
  [Tooltip("Distance to the point of focus.")]
  public FloatParameter focusDistance = new FloatParameter { value = 10f };

  [Range(0.05f, 32f)]
  [Tooltip("Ratio of aperture (known as f-stop or f-number). The smaller the value is, the shallower the depth of field is.")]
  public FloatParameter aperture = new FloatParameter { value = 5.6f };

  [Range(1f, 300f)]
  [Tooltip("Distance between the lens and the film. The larger the value is, the shallower the depth of field is.")]
  public FloatParameter focalLength = new FloatParameter { value = 50f };

  [DisplayName("Max Blur Size")]
  [Tooltip("Convolution kernel size of the bokeh filter, which determines the maximum radius of bokeh. It also affects performances (the larger the kernel is, the longer the GPU time is required).")]
  public KernelSizeParameter kernelSize = new KernelSizeParameter { value = KernelSize.Medium };

  public override bool IsEnabledAndSupported(PostProcessRenderContext context)
  {
    // The effect counts as active only when its enabled parameter is set and the GPU supports
    // shader model 3.5 or higher.
    return enabled.value && SystemInfo.graphicsShaderLevel >= 35;
  }
}
