namespace IXNOREN.General.DevTools
{
  using UnityEngine;
  using UnityEngine.UI;
  using IXNOREN.Utils;

  /// <summary>
  /// Renders the terrain's calculated surface normal for every world cell into a texture, shows it
  /// in PreviewImage when one is set, and saves it as a PNG.
  /// </summary>
  public sealed class DevVisualizeCalculatedTerrainNormal : IXNORENBehaviour
  {
    public float NormalStrength = 1000f;
    public RawImage PreviewImage;
    public Texture2D Texture;

    private void Visualize()
    {
      Color[] pixels = new Color[Systems.World.WorldDimensions * Systems.World.WorldDimensions];
      for (int y = 0; y < Systems.World.WorldDimensions; y++)
      {
        for (int x = 0; x < Systems.World.WorldDimensions; x++)
        {
          var normal = Systems.World.Terrain.CalculateSurfaceNormal(x, y);
          // Pixels are stored row by row at x + y * WorldDimensions. Each component is mapped from
          // -1..1 to 0..1, so a straight-up normal (0,1,0) becomes (0.5, 1, 0.5).
          pixels[x + (y * Systems.World.WorldDimensions)] = new Color(
            (normal.x + 1f) * 0.5f,
            (normal.y + 1f) * 0.5f,
            (normal.z + 1f) * 0.5f,
            1f);
        }
      }

      Texture = new Texture2D(Systems.World.WorldDimensions, Systems.World.WorldDimensions);
      Texture.SetPixels(0, 0, Systems.World.WorldDimensions, Systems.World.WorldDimensions, pixels);
      // Apply uploads the pixels before the texture is shown or saved.
      Texture.Apply();
      
      if (PreviewImage != null)
      {
        PreviewImage.texture = Texture;
      }
      
      TextureUtils.DebugSavePng(Texture, "VisualizeCalculatedTerrainNormal", false);
    }
  }
}
