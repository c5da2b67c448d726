using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace IXNOREN.Utils
{
    /// <summary>
    /// A mesh assembled in plain lists, so the lists can be filled off the main thread: the
    /// constructor creates the (empty) Unity mesh, callers add vertices, UVs and triangle indices,
    /// and Build, on the main thread, copies them into the mesh, recalculates its normals and
    /// bounds and uploads it. A readable mesh keeps its CPU copy after upload, so it can be read
    /// back (e.g. saved); otherwise the copy is freed.
    /// </summary>
    public sealed class CustomMesh
    {
        public Mesh Mesh { get; }

        public List<Vector3> Vertices { get; private set; } = new List<Vector3>();
        public List<Vector2> UVs { get; private set; } = new List<Vector2>();
        public List<int> Indices { get; private set; } = new List<int>();

        private readonly bool Readable;
        private IndexFormat Format = IndexFormat.UInt32;

        public CustomMesh(string name, bool readable = false)
        {
            Mesh = new Mesh { name = name };
            Readable = readable;
        }

        /// <summary>
        /// Replaces the lists with empty ones sized for vertexCount vertices and indicesPerVertex
        /// indices per vertex, and sets the index format the mesh will use (UInt16 holds at most
        /// 65536 vertices).
        /// </summary>
        public void InitializeBuffers(int vertexCount, int indicesPerVertex, IndexFormat format = IndexFormat.UInt32)
        {
            Vertices = new List<Vector3>(vertexCount);
            UVs = new List<Vector2>(vertexCount);
            Indices = new List<int>(vertexCount * indicesPerVertex);
            Format = format;
        }

        public void Build()
        {
            Mesh.Clear();
            Mesh.indexFormat = Format;
            Mesh.SetVertices(Vertices);
            Mesh.SetUVs(0, UVs);
            Mesh.SetIndices(Indices.ToArray(), MeshTopology.Triangles, 0);
            Mesh.RecalculateNormals();
            Mesh.RecalculateBounds();
            Mesh.UploadMeshData(!Readable);
        }
    }
}
