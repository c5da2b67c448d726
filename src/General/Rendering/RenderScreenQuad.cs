using UnityEngine;
using UnityEngine.Rendering;
using IXNOREN.Utils;

namespace IXNOREN.General.Rendering;

public static class RenderScreenQuad
{
  /// <summary>
  /// The new texture has no mipmaps and sets the size of the render.
  /// </summary>
  public static Texture2D Blit(Material material, int width, int height, int depth = 0, TextureFormat textureFormat = TextureFormat.RGBA32, RenderTextureFormat renderTextureFormat = RenderTextureFormat.ARGB32)
  {
    var tex = new Texture2D(width, height, textureFormat, false);
    tex = Blit(material, tex, depth, renderTextureFormat);
    return tex;
  }

  /// <summary>
  /// Render the given material into the destination.
  /// </summary>
  /// <param name="material">Material to render</param>
  /// <param name="destination">Texture that receives the result; its dimensions set those of the render</param>
  public static Texture2D Blit(Material material, Texture2D destination, int depth, RenderTextureFormat renderTextureFormat = RenderTextureFormat.ARGB32)
  {
    RenderTexture source = RenderTexture.GetTemporary(destination.width, destination.height, depth, renderTextureFormat);
    using (var commandBuffer = new CommandBuffer())
    {
      // A null source draws the material from its own inputs alone.
      commandBuffer.Blit(null, source, material);
      Graphics.ExecuteCommandBuffer(commandBuffer);
    }
    TextureUtils.Copy(source, destination);
    RenderTexture.ReleaseTemporary(source);
    return destination;
  }
}
