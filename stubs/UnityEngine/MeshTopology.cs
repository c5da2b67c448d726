// Stand-in for UnityEngine's MeshTopology: how a submesh's indices make its faces (Mesh.SetIndices).
namespace UnityEngine
{
    public enum MeshTopology
    {
        Triangles = 0
    }
}
