using System.Collections.Generic;
using UnityEngine;

namespace IXNOREN.Utils
{
    /// <summary>
    /// Mesh helpers; the source mesh must be readable.
    /// </summary>
    public static class MeshExtension
    {
        /// <summary>
        /// A new mesh holding only the given submesh: the vertices its indices use, renumbered in
        /// order of first use, with their normals, UVs and tangents where the source has them, and
        /// the submesh's topology. Named after the source with the submesh index.
        /// </summary>
        public static Mesh ExtractSubMesh(this Mesh mesh, int subMeshIndex)
        {
            Vector3[] vertices = mesh.vertices;
            Vector3[] normals = mesh.normals;
            Vector2[] uvs = mesh.uv;
            Vector4[] tangents = mesh.tangents;
            int[] sourceIndices = mesh.GetIndices(subMeshIndex);

            Dictionary<int, int> remap = new Dictionary<int, int>();
            List<Vector3> newVertices = new List<Vector3>();
            List<Vector3> newNormals = new List<Vector3>();
            List<Vector2> newUVs = new List<Vector2>();
            List<Vector4> newTangents = new List<Vector4>();
            int[] newIndices = new int[sourceIndices.Length];

            for (int i = 0; i < sourceIndices.Length; i++)
            {
                int source = sourceIndices[i];

                if (!remap.TryGetValue(source, out int target))
                {
                    target = newVertices.Count;
                    remap[source] = target;
                    newVertices.Add(vertices[source]);

                    if (normals.Length == vertices.Length) { newNormals.Add(normals[source]); }
                    if (uvs.Length == vertices.Length) { newUVs.Add(uvs[source]); }
                    if (tangents.Length == vertices.Length) { newTangents.Add(tangents[source]); }
                }

                newIndices[i] = target;
            }

            Mesh result = new Mesh { name = $"{mesh.name}_{subMeshIndex}" };
            result.indexFormat = mesh.indexFormat;
            result.SetVertices(newVertices);
            if (newNormals.Count == newVertices.Count) { result.SetNormals(newNormals); }
            if (newUVs.Count == newVertices.Count) { result.SetUVs(0, newUVs); }
            if (newTangents.Count == newVertices.Count) { result.SetTangents(newTangents); }
            result.SetIndices(newIndices, mesh.GetTopology(subMeshIndex), 0);
            result.RecalculateBounds();
            return result;
        }
    }
}
