/*
 * Extension methods that record a clear of a render texture's color and depth into a command
 * buffer; nothing happens until that buffer is executed.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

namespace IXNOREN.General.Rendering;

public static class RenderTextureExtensions
{
  public static void Clear(this RenderTexture rt, CommandBuffer commandBuffer, Color clearColor, float depth = 1f)
  {
    // The render target stays set to rt for any later commands in the buffer.
    commandBuffer.SetRenderTarget(rt);
    commandBuffer.ClearRenderTarget(true, true, clearColor, depth);
  }

  public static void Clear(this RenderTexture rt, CommandBuffer commandBuffer)
  {
    commandBuffer.SetRenderTarget(rt);
    commandBuffer.ClearRenderTarget(true, true, Color.black, 1f);
  }
}
