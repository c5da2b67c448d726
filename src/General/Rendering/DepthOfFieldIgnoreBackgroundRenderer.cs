using UnityEngine.Rendering.PostProcessing;

namespace IXNOREN.General.Rendering;

/// <summary>
/// The post-processing stack's renderer for DepthOfFieldIgnoreBackground. The blur itself is drawn
/// by the stack on the GPU and is not rebuilt here, so rendering leaves the frame as it is.
/// </summary>
public sealed class DepthOfFieldIgnoreBackgroundRenderer : PostProcessEffectRenderer<DepthOfFieldIgnoreBackground>
{
  public override void Render(PostProcessRenderContext context)
  {
  }
}
