/*
 * Builds a 256x256 RFloat splat map by thresholding a noise texture into three texture sets, then
 * saves it together with albedo, normal, roughness and occlusion texture arrays built from
 * TerrainTextures. All five assets are written through EditorBridge save events under
 * AssetPath/Dev/RFloat, named after TargetName.
 */
namespace IXNOREN.General.DevTools
{
  using UnityEngine;
  using IXNOREN.Utils;
  using IXNOREN.World;

  public class DevRFloatSplatMap : MonoBehaviour
  {
    public const string AssetPath = "Assets/Resources/TextureArrays";

    public string TargetName = "DevRFloat";

    public TerrainTextures TerrainTextures;
    public float CutOffA = 0.33f;
    public float CutOffB = 0.66f;
    public string Base0Id, Low0Id, High0Id;
    public string Base1Id, Low1Id, High1Id;
    public string Base2Id, Low2Id, High2Id;
    public Texture2D NoiseMap;

    public void Create()
    {
      // The loop size and the divisor 256 match the size passed here, so u and v run from 0 to
      // 255/256.
      TerrainSplatMapRFloat SplatMap = new(256, TerrainTextures);
      for (int y = 0; y < 256; y++)
      {
        for (int x = 0; x < 256; x++)
        {
          float u = x / 256f;
          float v = y / 256f;
          float value = NoiseMap.GetPixelBilinear(u, v).r;
          // The comparisons are strict. With the defaults, 0.5 selects set 1, and exactly 0.66
          // still selects set 1 rather than set 2.
          if (value > CutOffB)
          {
            SplatMap.SetPixel(x, y, Base2Id, Low2Id, High2Id);
          }
          else if (value > CutOffA)
          {
            SplatMap.SetPixel(x, y, Base1Id, Low1Id, High1Id);
          }
          else
          {
            SplatMap.SetPixel(x, y, Base0Id, Low0Id, High0Id);
          }
        }
      }

      // The splat texture is built before the arrays, and all five are saved under the same
      // TargetName prefix so they stay matched.
      Texture2D texture = SplatMap.ToTexture2D();

      Texture2DArray albedoArray = TerrainTextures.GenerateAlbedoArray();
      Texture2DArray normalArray = TerrainTextures.GenerateNormalArray();
      Texture2DArray roughnessArray = TerrainTextures.GenerateRoughnessArray();
      Texture2DArray ambientOcclusionArray = TerrainTextures.GenerateOcclusionArray();

      EditorBridge
        .Get.Events.TriggerSaveTexture2DAsset(texture, $"{AssetPath}/Dev/RFloat/{TargetName}_SplatMap");
      EditorBridge
        .Get.Events.TriggerSaveTexture2DArrayAsset(albedoArray, $"{AssetPath}/Dev/RFloat/{TargetName}_Albedo_Array");
      EditorBridge
        .Get.Events.TriggerSaveTexture2DArrayAsset(normalArray, $"{AssetPath}/Dev/RFloat/{TargetName}_Normal_Array");
      EditorBridge
        .Get.Events.TriggerSaveTexture2DArrayAsset(roughnessArray, $"{AssetPath}/Dev/RFloat/{TargetName}_Roughness_Array");
      EditorBridge
        .Get.Events.TriggerSaveTexture2DArrayAsset(ambientOcclusionArray, $"{AssetPath}/Dev/RFloat/{TargetName}_Occlusion_Array");
    }
  }
}
