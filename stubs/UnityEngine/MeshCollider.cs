// Stand-in for UnityEngine's MeshCollider: keeps its mesh and the convex flag; its bounds are the mesh's. Ray and
// sphere queries test the mesh's triangles in the world (a ray or sweep meets front faces only, as Unity's queries
// do by default); box queries see the mesh's box. Collides with nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A sphere is tested against the faces moved out along their normals by its radius (a slab on each face), so
    /// the faces' edges are not rounded.
    /// </summary>
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }

        /// <summary>A face within radius of the centre, when the centre is near the mesh's box at all.</summary>
        internal override bool OverlapsSphere(Vector3 center, float radius)
        {
            if (!base.OverlapsSphere(center, radius))
            {
                return false;
            }
            foreach ((Vector3 a, Vector3 b, Vector3 c, Vector3 face) in Faces())
            {
                if (CastTriangle(center + face * radius, -face, a, b, c, out float along) && along <= 2f * radius)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>The nearest front face the ray, or the sphere's centre against the moved faces, meets.</summary>
        internal override bool Sweep(Vector3 origin, Vector3 direction, float radius, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            GetBox(out Vector3 center, out Quaternion rotation, out Vector3 halfExtents);
            if (!CastBox(origin, direction, center, rotation, halfExtents + new Vector3(radius, radius, radius), out float enter, out float exit, out _)
                || exit < 0f || enter > maxDistance)
            {
                return false;
            }
            bool found = false;
            foreach ((Vector3 a, Vector3 b, Vector3 c, Vector3 face) in Faces())
            {
                if (Vector3.Dot(face, direction) < 0f && CastTriangle(origin, direction, a + face * radius, b + face * radius, c + face * radius, out float along)
                    && along <= maxDistance && (!found || along < distance))
                {
                    found = true;
                    distance = along;
                    normal = face;
                }
            }
            return found;
        }

        protected override Bounds LocalBounds()
        {
            return sharedMesh != null ? sharedMesh.bounds : base.LocalBounds();
        }

        /// <summary>The mesh's triangles in the world, with their front face's unit normal.</summary>
        private IEnumerable<(Vector3, Vector3, Vector3, Vector3)> Faces()
        {
            if (sharedMesh == null)
            {
                yield break;
            }
            Vector3[] vertices = sharedMesh.vertices;
            int[] triangles = sharedMesh.triangles;
            for (int i = 0; i < vertices.Length; ++i)
            {
                vertices[i] = transform.TransformPoint(vertices[i]);
            }
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                Vector3 a = vertices[triangles[i]];
                Vector3 b = vertices[triangles[i + 1]];
                Vector3 c = vertices[triangles[i + 2]];
                yield return (a, b, c, Vector3.Cross(b - a, c - a).normalized);
            }
        }

        /// <summary>Where a ray meets a triangle (its edges included, with a little slack so no ray slips between two).</summary>
        private static bool CastTriangle(Vector3 origin, Vector3 direction, Vector3 a, Vector3 b, Vector3 c, out float distance)
        {
            const float Slack = 1e-5f;
            Vector3 ab = b - a;
            Vector3 ac = c - a;
            Vector3 across = Vector3.Cross(direction, ac);
            float determinant = Vector3.Dot(ab, across);
            Vector3 fromA = origin - a;
            Vector3 up = Vector3.Cross(fromA, ab);
            float u = Vector3.Dot(fromA, across) / determinant;
            float v = Vector3.Dot(direction, up) / determinant;
            distance = Vector3.Dot(ac, up) / determinant;
            return Mathf.Abs(determinant) > 1e-12f && u >= -Slack && v >= -Slack && u + v <= 1f + Slack && distance >= 0f;
        }
    }
}
