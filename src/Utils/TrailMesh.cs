using System.Collections.Generic;
using UnityEngine;

namespace IXNOREN.Utils
{
    /// <summary>
    /// A ribbon behind a moving object: each AddEdge appends a cross-section (a left and a right
    /// point), consecutive edges are joined by two triangles, and edges older than the lifetime
    /// passed to OnUpdate are dropped. At most MaxEdges are kept; adding beyond that drops the
    /// oldest. Rebuild writes the ribbon into Mesh: per vertex the edge's normal, its forward
    /// direction as the tangent, and UV0 = (0 left / 1 right, age 0..1 over the lifetime,
    /// strength multiplier, 0). Times are Time.time.
    /// </summary>
    public sealed class TrailMesh
    {
        public Mesh Mesh { get; private set; }

        private readonly int MaxEdges;
        private readonly List<TrailEdge> Edges;
        private float Lifetime = 1f;

        public TrailMesh(string name, int maxEdges)
        {
            MaxEdges = Mathf.Max(2, maxEdges);
            Edges = new List<TrailEdge>(MaxEdges);
            Mesh = new Mesh { name = name };
        }

        public void AddEdge(Vector3 left, Vector3 right, Vector3 normal, Vector3 forward, float multiplier)
        {
            if (Edges.Count >= MaxEdges)
            {
                Edges.RemoveAt(0);
            }

            Edges.Add(new TrailEdge
            {
                Left = left,
                Right = right,
                Normal = normal,
                Forward = forward,
                Multiplier = multiplier,
                CreatedAt = Time.time
            });
        }

        /// <summary>
        /// Drops the edges older than lifetime. Returns true when the trail had edges, since
        /// their ages, which the mesh carries, have changed and it needs a Rebuild.
        /// </summary>
        public bool OnUpdate(float lifetime)
        {
            Lifetime = lifetime;

            if (Edges.Count == 0)
            {
                return false;
            }

            float now = Time.time;
            Edges.RemoveAll(edge => now - edge.CreatedAt > lifetime);
            return true;
        }

        public void Rebuild()
        {
            int count = Edges.Count;
            float now = Time.time;
            List<Vector3> vertices = new List<Vector3>(count * 2);
            List<Vector3> normals = new List<Vector3>(count * 2);
            List<Vector4> tangents = new List<Vector4>(count * 2);
            List<Vector4> uvs = new List<Vector4>(count * 2);
            List<int> indices = new List<int>(Mathf.Max(0, count - 1) * 6);

            foreach (TrailEdge edge in Edges)
            {
                float age01 = Lifetime > 0f ? Mathf.Clamp01((now - edge.CreatedAt) / Lifetime) : 1f;
                Vector4 tangent = new Vector4(edge.Forward.x, edge.Forward.y, edge.Forward.z, 1f);

                vertices.Add(edge.Left);
                vertices.Add(edge.Right);
                normals.Add(edge.Normal);
                normals.Add(edge.Normal);
                tangents.Add(tangent);
                tangents.Add(tangent);
                uvs.Add(new Vector4(0f, age01, edge.Multiplier, 0f));
                uvs.Add(new Vector4(1f, age01, edge.Multiplier, 0f));
            }

            for (int i = 0; i + 1 < count; i++)
            {
                // Older edge (left0, right0), newer edge (left1, right1); clockwise seen along
                // the normal when the newer edge lies ahead.
                int left0 = i * 2;
                int right0 = left0 + 1;
                int left1 = left0 + 2;
                int right1 = left0 + 3;

                indices.Add(left0);
                indices.Add(left1);
                indices.Add(right1);

                indices.Add(left0);
                indices.Add(right1);
                indices.Add(right0);
            }

            Mesh.Clear();
            Mesh.SetVertices(vertices);
            Mesh.SetNormals(normals);
            Mesh.SetTangents(tangents);
            Mesh.SetUVs(0, uvs);
            Mesh.SetIndices(indices.ToArray(), MeshTopology.Triangles, 0);
            Mesh.RecalculateBounds();
        }

        /// <summary>
        /// Drops the edges and destroys the mesh.
        /// </summary>
        public void Unload()
        {
            Edges.Clear();

            if (Mesh != null)
            {
                Object.Destroy(Mesh);
                Mesh = null;
            }
        }

        private struct TrailEdge
        {
            public Vector3 Left;
            public Vector3 Right;
            public Vector3 Normal;
            public Vector3 Forward;
            public float Multiplier;
            public float CreatedAt;
        }
    }
}
