/*
 * Builds a terrain mesh from a heightmap texture and shows it under this object. Generate replaces
 * any previous child, samples the texture into a square grid, times the HeightsToMesh.Generate
 * call, attaches the result with this component's Material, and passes the mesh to a sibling
 * DevSaveableMesh when one exists.
 */
namespace IXNOREN.General.DevTools
{
  using System.Diagnostics;
  using UnityEngine;
  using IXNOREN.Utils;
  using Debug = UnityEngine.Debug;

  public sealed class DevHeightsToMesh : MonoBehaviour
  {
    public int Dimensions = 512;
    public int XZStep = 1;
    public float MaxHeight = 100;
    public float NormalStrength = 10f;
    public Texture2D Heightmap;
    public Material Material;

    private GameObject MeshChild;

    private void Generate()
    {
      // The old child is destroyed first so repeated runs leave only one generated mesh under this
      // object.
      if (MeshChild != null)
      {
        DestroyImmediate(MeshChild);
        MeshChild = null;
      }

      float[,] heights = new float[Dimensions, Dimensions];
      GatherHeightValues(heights);

      Stopwatch meshGenSw = Stopwatch.StartNew();
      Mesh generatedMesh = IXNOREN.Utils.HeightsToMesh.Generate(name, heights, XZStep, MaxHeight, NormalStrength);
      meshGenSw.Stop();
      
      Logger.Info($"Generated {Dimensions}x{Dimensions} mesh in {meshGenSw.ElapsedMilliseconds}ms.");

      MeshChild = new GameObject("Mesh Child");
      MeshChild.transform.parent = transform;
      MeshChild.AddComponent<MeshFilter>().mesh = generatedMesh;
      MeshChild.AddComponent<MeshRenderer>().material = Material;

      // Fills in the sibling DevSaveableMesh so its save path can save this mesh under a name that
      // records the generation settings.
      DevSaveableMesh saveable = gameObject.GetComponent<DevSaveableMesh>();
      if (saveable != null)
      {
        saveable.MeshToSave = generatedMesh;
        saveable.NameOverride = $"HeightmapMesh_{Dimensions}x{Dimensions}_{XZStep}_Step_{MaxHeight}_MaxHeight";
      }
    }

    private void GatherHeightValues(float[,] heights)
    {
      // Samples run from 0 up to 1 - step, never reaching 1; with Dimensions 512 the last u is
      // 511/512. Only the red channel is read.
      float step = 1f / Dimensions;

      for (int y = 0; y < Dimensions; y++)
      {
        for (int x = 0; x < Dimensions; x++)
        {
          float u = x * step;
          float v = y * step;

          heights[x, y] = Heightmap.GetPixelBilinear(u, v).r;
        }
      }
    }
  }
}
