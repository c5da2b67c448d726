// Stand-in for UnityEngine's MeshTopology: how a submesh's indices make its faces (Mesh.SetIndices).
namespace UnityEngine
{
    public enum MeshTopology
    {
        Triangles = 0,
        Quads = 2,
        Lines = 3,
        LineStrip = 4,
        Points = 5
    }
}
