// Stand-in for UnityEngine's Mesh: vertex arrays (positions, normals, tangents, UV channel 0),
// sub-meshes of indices with their topology, bounds, and RecalculateBounds/RecalculateNormals
// worked out from the data. Reads hand out copies, as Unity's do. UploadMeshData(true) marks the
// mesh unreadable (isReadable false) and keeps its data.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    /// <summary>
    /// Geometry that scripts can build and read.
    /// </summary>
    public sealed class Mesh : Object
    {
        private sealed class SubMesh
        {
            public int[] Indices = Array.Empty<int>();
            public MeshTopology Topology = MeshTopology.Triangles;
        }

        private Vector3[] Vertices = Array.Empty<Vector3>();
        private Vector3[] Normals = Array.Empty<Vector3>();
        private Vector4[] Tangents = Array.Empty<Vector4>();
        private Vector4[] Uv = Array.Empty<Vector4>();
        private List<SubMesh> SubMeshes = new List<SubMesh> { new SubMesh() };
        private Bounds MeshBounds;

        public IndexFormat indexFormat { get; set; } = IndexFormat.UInt16;

        public bool isReadable { get; private set; } = true;

        public int vertexCount => Vertices.Length;

        public Bounds bounds
        {
            get => MeshBounds;
            set => MeshBounds = value;
        }

        #region Vertex data
        public Vector3[] vertices
        {
            get => (Vector3[])Vertices.Clone();
            set => Vertices = (Vector3[])(value ?? Array.Empty<Vector3>()).Clone();
        }

        public Vector3[] normals
        {
            get => (Vector3[])Normals.Clone();
            set => Normals = (Vector3[])(value ?? Array.Empty<Vector3>()).Clone();
        }

        public Vector4[] tangents
        {
            get => (Vector4[])Tangents.Clone();
            set => Tangents = (Vector4[])(value ?? Array.Empty<Vector4>()).Clone();
        }

        /// <summary>
        /// UV channel 0 as 2D coordinates.
        /// </summary>
        public Vector2[] uv
        {
            get => Array.ConvertAll(Uv, value => (Vector2)value);
            set => Uv = Array.ConvertAll(value ?? Array.Empty<Vector2>(), value => (Vector4)value);
        }

        public void SetVertices(List<Vector3> inVertices) => Vertices = inVertices.ToArray();

        public void SetVertices(Vector3[] inVertices) => vertices = inVertices;

        public void SetNormals(List<Vector3> inNormals) => Normals = inNormals.ToArray();

        public void SetNormals(Vector3[] inNormals) => normals = inNormals;

        public void SetTangents(List<Vector4> inTangents) => Tangents = inTangents.ToArray();

        /// <summary>
        /// Only UV channel 0 is kept (the one the game sets), with up to four coordinates.
        /// </summary>
        public void SetUVs(int channel, List<Vector2> uvs) => SetUVs(channel, uvs.ConvertAll(value => (Vector4)value).ToArray());

        public void SetUVs(int channel, Vector2[] uvs) => SetUVs(channel, Array.ConvertAll(uvs, value => (Vector4)value));

        public void SetUVs(int channel, List<Vector4> uvs) => SetUVs(channel, uvs.ToArray());

        private void SetUVs(int channel, Vector4[] uvs)
        {
            if (channel != 0)
            {
                throw new ArgumentOutOfRangeException(nameof(channel), "Only UV channel 0 is kept by this stand-in.");
            }
            Uv = uvs;
        }

        public void GetVertices(List<Vector3> vertices)
        {
            vertices.Clear();
            vertices.AddRange(Vertices);
        }

        public void GetNormals(List<Vector3> normals)
        {
            normals.Clear();
            normals.AddRange(Normals);
        }
        #endregion

        #region Indices
        /// <summary>
        /// Setting it keeps the first sub-meshes and adds empty ones as needed.
        /// </summary>
        public int subMeshCount
        {
            get => SubMeshes.Count;
            set
            {
                while (SubMeshes.Count > value && SubMeshes.Count > 0)
                {
                    SubMeshes.RemoveAt(SubMeshes.Count - 1);
                }
                while (SubMeshes.Count < value)
                {
                    SubMeshes.Add(new SubMesh());
                }
            }
        }

        /// <summary>
        /// All sub-meshes' triangles in one array; setting it makes a single triangle sub-mesh and
        /// recalculates the bounds.
        /// </summary>
        public int[] triangles
        {
            get
            {
                var all = new List<int>();
                foreach (SubMesh subMesh in SubMeshes)
                {
                    if (subMesh.Topology == MeshTopology.Triangles)
                    {
                        all.AddRange(subMesh.Indices);
                    }
                }
                return all.ToArray();
            }
            set
            {
                SubMeshes = new List<SubMesh> { new SubMesh { Indices = (int[])(value ?? Array.Empty<int>()).Clone() } };
                RecalculateBounds();
            }
        }

        public int[] GetTriangles(int submesh)
        {
            SubMesh subMesh = SubMeshes[submesh];
            return subMesh.Topology == MeshTopology.Triangles ? (int[])subMesh.Indices.Clone() : Array.Empty<int>();
        }

        public int[] GetIndices(int submesh)
        {
            return (int[])SubMeshes[submesh].Indices.Clone();
        }

        public MeshTopology GetTopology(int submesh)
        {
            return SubMeshes[submesh].Topology;
        }

        public void SetIndices(List<int> indices, MeshTopology topology, int subMesh, bool calculateBounds = true)
        {
            SetIndices(indices.ToArray(), topology, subMesh, calculateBounds);
        }

        /// <summary>
        /// Sets a sub-mesh's indices; a sub-mesh index past the end adds sub-meshes up to it.
        /// </summary>
        public void SetIndices(int[] indices, MeshTopology topology, int submesh, bool calculateBounds = true)
        {
            if (submesh >= SubMeshes.Count)
            {
                subMeshCount = submesh + 1;
            }
            SubMeshes[submesh] = new SubMesh { Indices = (int[])indices.Clone(), Topology = topology };
            if (calculateBounds)
            {
                RecalculateBounds();
            }
        }
        #endregion

        /// <summary>
        /// Drops all vertex data and indices, leaving one empty sub-mesh.
        /// </summary>
        public void Clear(bool keepVertexLayout = true)
        {
            Vertices = Array.Empty<Vector3>();
            Normals = Array.Empty<Vector3>();
            Tangents = Array.Empty<Vector4>();
            Uv = Array.Empty<Vector4>();
            SubMeshes = new List<SubMesh> { new SubMesh() };
            MeshBounds = default;
        }

        /// <summary>
        /// The box around all vertices.
        /// </summary>
        public void RecalculateBounds()
        {
            if (Vertices.Length == 0)
            {
                MeshBounds = default;
                return;
            }
            Vector3 min = Vertices[0];
            Vector3 max = Vertices[0];
            foreach (Vector3 vertex in Vertices)
            {
                min = new Vector3(Math.Min(min.x, vertex.x), Math.Min(min.y, vertex.y), Math.Min(min.z, vertex.z));
                max = new Vector3(Math.Max(max.x, vertex.x), Math.Max(max.y, vertex.y), Math.Max(max.z, vertex.z));
            }
            MeshBounds = new Bounds((min + max) * 0.5f, max - min);
        }

        /// <summary>
        /// Each vertex's normal is the normalized sum of the (area-weighted) normals of the
        /// triangles that use it.
        /// </summary>
        public void RecalculateNormals()
        {
            var sums = new Vector3[Vertices.Length];
            foreach (SubMesh subMesh in SubMeshes)
            {
                if (subMesh.Topology != MeshTopology.Triangles)
                {
                    continue;
                }
                int[] indices = subMesh.Indices;
                for (int i = 0; i + 2 < indices.Length; i += 3)
                {
                    Vector3 a = Vertices[indices[i]];
                    Vector3 b = Vertices[indices[i + 1]];
                    Vector3 c = Vertices[indices[i + 2]];
                    Vector3 face = Vector3.Cross(b - a, c - a);
                    sums[indices[i]] += face;
                    sums[indices[i + 1]] += face;
                    sums[indices[i + 2]] += face;
                }
            }
            for (int i = 0; i < sums.Length; ++i)
            {
                sums[i] = sums[i].normalized;
            }
            Normals = sums;
        }

        /// <summary>
        /// Nothing to send to a GPU; markNoLongerReadable makes the mesh unreadable.
        /// </summary>
        public void UploadMeshData(bool markNoLongerReadable)
        {
            if (markNoLongerReadable)
            {
                isReadable = false;
            }
        }
    }
}
