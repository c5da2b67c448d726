/*
 * Draws each vertex's normal, tangent and bitangent as gizmo lines for the mesh in this object's
 * MeshFilter, in edit mode and in play mode. The vertex, normal and tangent arrays are read again
 * only when the shared mesh changes, and each draw method is switched and coloured on its own.
 */
namespace IXNOREN.General.DevTools
{
  using UnityEngine;
  using IXNOREN.Utils;

  [ExecuteInEditMode]
  public sealed class DevNormalTangentVisualizer : MonoBehaviour
  {
    public bool DrawNormal = true;
    public float NormalLength = .5f;
    public Color NormalColor = Color.blue;
    public bool DrawTangent = true;
    public float TangentLength = .5f;
    public Color TangentColor = Color.red;
    public bool DrawBinormal = true;
    public float BinormalLength = .1f;
    public Color BinormalColor = Color.green;

    private Mesh CurrentMesh;
    private Vector3[] Positions;
    private Vector3[] Normals;
    private Vector4[] Tangents;

    private void OnDrawGizmos()
    {
      Mesh mesh = GetComponent<MeshFilter>().sharedMesh;
      // A change of mesh, including to null, clears the cached arrays before refilling them, so
      // drawing never mixes two meshes' data.
      if (CurrentMesh != mesh)
      {
        CurrentMesh = mesh;

        Positions = null;
        Normals = null;
        Tangents = null;

        if (CurrentMesh != null)
        {
          Positions = CurrentMesh.vertices;
          Normals = CurrentMesh.normals;
          Tangents = CurrentMesh.tangents;
        }
      }

      if (CurrentMesh == null)
      {
        return;
      }

      DrawNormals();
      DrawTangents();
      DrawBinormals();
    }

    private void DrawNormals()
    {
      if (!DrawNormal || Normals?.Length == 0)
      {
        return;
      }

      Gizmos.color = NormalColor;
      Vector3 position = transform.position;
      for (int i = 0; i < Normals.Length; i++)
      {
        // Each line starts at the object's world position plus the vertex's mesh-space position
        // and extends along the vector scaled by its length setting.
        Vector3 worldPos = position + Positions[i];
        Vector3 endPos = worldPos + Normals[i] * NormalLength;
        Gizmos.DrawLine(worldPos, endPos);
      }
    }

    private void DrawTangents()
    {
      if (!DrawTangent || Tangents?.Length == 0)
      {
        return;
      }

      Gizmos.color = TangentColor;
      Vector3 position = transform.position;
      for (int i = 0; i < Tangents.Length; i++)
      {
        Vector3 worldPos = position + Positions[i];
        // Only the tangent's xyz() part sets the direction, and its w component is ignored here.
        Vector3 endPos = worldPos + Tangents[i].xyz() * TangentLength;
        Gizmos.DrawLine(worldPos, endPos);
      }
    }

    private void DrawBinormals()
    {
      if (!DrawBinormal || Normals?.Length == 0 || Tangents?.Length == 0)
      {
        return;
      }

      Gizmos.color = BinormalColor;
      Vector3 position = transform.position;
      // Normals and Tangents are indexed per vertex, so each must have at least as many entries as
      // Positions.
      for (int i = 0; i < Positions.Length; i++)
      {
        Vector3 normal = Normals[i];
        Vector4 tangent4 = Tangents[i];
        // The cross product is flipped by the tangent's w sign. For normal (0,1,0) and tangent
        // (1,0,0,1) the bitangent is (0,0,-1), and with w = -1 it becomes (0,0,1).
        Vector3 bitangent = Vector3.Cross(normal, tangent4.xyz()) * tangent4.w;

        Vector3 worldPos = position + Positions[i];
        Vector3 worldBiTanPos = worldPos + bitangent * BinormalLength;
        Gizmos.DrawLine(worldPos, worldBiTanPos);
      }
    }
  }
}
