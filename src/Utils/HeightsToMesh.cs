using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace IXNOREN.Utils
{
    /// <summary>
    /// Turns a square 0..1 height field, indexed [x, z], into a readable grid mesh.
    /// </summary>
    public static class HeightsToMesh
    {
        /// <summary>
        /// One vertex every xzStep cells, at height value * maxHeight, with UVs running 0..1
        /// across the field and two triangles per cell facing up. Normals come from the height
        /// differences between neighbouring vertices; normalStrength scales those differences,
        /// so a larger value gives steeper-looking shading.
        /// </summary>
        public static Mesh Generate(string name, float[,] heights, int xzStep, float maxHeight, float normalStrength)
        {
            int size = heights.GetLength(0);
            int dim = (size - 1) / xzStep + 1;
            float uvStep = size > 1 ? 1f / (size - 1) : 0f;

            List<Vector3> vertices = new List<Vector3>(dim * dim);
            List<Vector3> normals = new List<Vector3>(dim * dim);
            List<Vector2> uvs = new List<Vector2>(dim * dim);
            List<int> indices = new List<int>((dim - 1) * (dim - 1) * 6);

            for (int j = 0; j < dim; j++)
            {
                for (int i = 0; i < dim; i++)
                {
                    int x = i * xzStep;
                    int z = j * xzStep;

                    vertices.Add(new Vector3(x, heights[x, z] * maxHeight, z));
                    uvs.Add(new Vector2(x * uvStep, z * uvStep));

                    float left = heights[Mathf.Max(x - xzStep, 0), z];
                    float right = heights[Mathf.Min(x + xzStep, size - 1), z];
                    float down = heights[x, Mathf.Max(z - xzStep, 0)];
                    float up = heights[x, Mathf.Min(z + xzStep, size - 1)];
                    normals.Add(new Vector3((left - right) * normalStrength, 2f, (down - up) * normalStrength).normalized);
                }
            }

            for (int j = 0; j < dim - 1; j++)
            {
                for (int i = 0; i < dim - 1; i++)
                {
                    // Clockwise seen from above, so the front faces point up.
                    int bottomLeft = j * dim + i;
                    int bottomRight = bottomLeft + 1;
                    int topLeft = bottomLeft + dim;
                    int topRight = topLeft + 1;

                    indices.Add(bottomLeft);
                    indices.Add(topLeft);
                    indices.Add(bottomRight);

                    indices.Add(topLeft);
                    indices.Add(topRight);
                    indices.Add(bottomRight);
                }
            }

            Mesh mesh = new Mesh { name = name };
            mesh.indexFormat = vertices.Count > 65535 ? IndexFormat.UInt32 : IndexFormat.UInt16;
            mesh.SetVertices(vertices);
            mesh.SetNormals(normals);
            mesh.SetUVs(0, uvs);
            mesh.SetIndices(indices.ToArray(), MeshTopology.Triangles, 0);
            mesh.RecalculateBounds();
            return mesh;
        }
    }
}
