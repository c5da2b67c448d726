/*
 * Round-trips MeshToSave through SaveableMesh under "Debug/<name>", then shows the loaded result
 * as a child object. Both the save and the load are timed and logged. Any previous file is deleted
 * first, and any previously loaded child is replaced.
 */
namespace IXNOREN.General.DevTools
{
  using System.Diagnostics;
  using System.IO;
  using UnityEngine;
  using IXNOREN.SaveLoad;
  using static IXNOREN.SaveLoad.SaveableMesh;

  public sealed class DevSaveableMesh : MonoBehaviour
  {
    public Mesh MeshToSave;
    public Material Material;
    public string NameOverride;

    private GameObject LoadedChild;

    private void SaveAndLoad()
    {
      if (MeshToSave == null)
      {
        Logger.Error("NULL mesh.");
        return;
      }

      // This falls back to the mesh name only when NameOverride is null; an empty string is kept.
      NameOverride ??= MeshToSave.name;
      // The mesh's data must be CPU-readable to be saved, so a non-readable mesh stops the save
      // here.
      if (!MeshToSave.isReadable)
      {
        Logger.Error("Mesh is not readable!");
        return;
      }

      SaveableMesh savedMeshData = new(MeshToSave, $"Debug/{NameOverride}");
      // The existing file is removed so the save does not run against a file left from an earlier
      // run.
      if (File.Exists(savedMeshData.Filename()))
      {
        File.Delete(savedMeshData.Filename());
      }

      Stopwatch saveStopwatch = Stopwatch.StartNew();
      savedMeshData.OnSave();
      saveStopwatch.Stop();

      Logger.Info($"Saved {savedMeshData.Mesh.vertexCount} vertices in {saveStopwatch.ElapsedMilliseconds} ms.");

      // A second instance with the same name is used for loading, so the displayed mesh comes from
      // OnLoad.
      SaveableMesh loadedMesh = new(MeshToSave, $"Debug/{NameOverride}");

      Stopwatch loadStopwatch = Stopwatch.StartNew();
      loadedMesh.OnLoad();
      loadStopwatch.Stop();

      Logger.Info($"Loaded {loadedMesh.Mesh.vertexCount} vertices in {loadStopwatch.ElapsedMilliseconds} ms.");
      if (LoadedChild != null)
      {
        DestroyImmediate(LoadedChild);
      }

      LoadedChild = new GameObject("Loaded Mesh");
      LoadedChild.AddComponent<MeshFilter>().mesh = loadedMesh.Mesh;
      LoadedChild.AddComponent<MeshRenderer>().material = Material;
      LoadedChild.transform.parent = transform;
      // The child sits at this object's origin, so it lines up with the source mesh when both
      // share a parent position.
      LoadedChild.transform.localPosition = Vector3.zero;
    }
  }
}
