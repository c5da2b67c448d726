using System.Collections.Generic;
using UnityEngine;

namespace IXNOREN.Utils
{
    /// <summary>
    /// Sample points filling a collider, in the collider's local space: its own shape
    /// (PhysicsUtils.GetIdentityBounds) is cut into xSlices x ySlices x zSlices cells and the
    /// centres that lie inside the shape are kept. Spheres and capsules are tested exactly; a
    /// convex mesh by the planes of its triangles, a concave one by counting how often a ray
    /// from the point crosses its surface; boxes and other colliders keep every centre.
    /// </summary>
    public static class VoxelGenerator
    {
        // Slightly off every axis, so the parity ray does not run along edges of axis-aligned
        // meshes.
        private static readonly Vector3 ParityRayDirection = new Vector3(1f, 0.000123f, 0.000371f).normalized;

        /// <summary>
        /// Samples the object's own collider, as concave mesh or convex shape. No collider, or no
        /// MeshCollider for the concave case, gives an empty list and an error.
        /// </summary>
        public static List<Vector3> Voxelize(GameObject gameObject, bool isConcave, int xSlices, int ySlices, int zSlices)
        {
            if (isConcave)
            {
                return VoxelizeConcave(gameObject.GetComponent<MeshCollider>(), xSlices, ySlices, zSlices);
            }

            return VoxelizeConvex(gameObject.GetComponent<Collider>(), xSlices, ySlices, zSlices);
        }

        public static List<Vector3> VoxelizeConvex(Collider collider, int xSlices, int ySlices, int zSlices)
        {
            if (collider == null)
            {
                Logger.Error("Cannot voxelize without a collider.");
                return new List<Vector3>();
            }

            switch (collider)
            {
                case SphereCollider sphere:
                    return Sample(collider, xSlices, ySlices, zSlices, p => (p - sphere.center).sqrMagnitude <= sphere.radius * sphere.radius);
                case CapsuleCollider capsule:
                    return Sample(collider, xSlices, ySlices, zSlices, p => IsInsideCapsule(capsule, p));
                case MeshCollider meshCollider when meshCollider.sharedMesh != null:
                    Vector3[] vertices = meshCollider.sharedMesh.vertices;
                    int[] triangles = meshCollider.sharedMesh.triangles;
                    return Sample(collider, xSlices, ySlices, zSlices, p => IsInsideConvexMesh(vertices, triangles, p));
                default:
                    return Sample(collider, xSlices, ySlices, zSlices, p => true);
            }
        }

        public static List<Vector3> VoxelizeConcave(MeshCollider collider, int xSlices, int ySlices, int zSlices)
        {
            if (collider == null || collider.sharedMesh == null)
            {
                Logger.Error("Cannot voxelize a concave shape without a MeshCollider and its mesh.");
                return new List<Vector3>();
            }

            Vector3[] vertices = collider.sharedMesh.vertices;
            int[] triangles = collider.sharedMesh.triangles;
            return Sample(collider, xSlices, ySlices, zSlices, p => CountCrossings(vertices, triangles, p) % 2 == 1);
        }

        private static List<Vector3> Sample(Collider collider, int xSlices, int ySlices, int zSlices, System.Func<Vector3, bool> isInside)
        {
            Bounds bounds = collider.GetIdentityBounds();
            Vector3 cell = new Vector3(bounds.size.x / xSlices, bounds.size.y / ySlices, bounds.size.z / zSlices);
            List<Vector3> points = new List<Vector3>(xSlices * ySlices * zSlices);

            for (int z = 0; z < zSlices; z++)
            {
                for (int y = 0; y < ySlices; y++)
                {
                    for (int x = 0; x < xSlices; x++)
                    {
                        Vector3 point = bounds.min + new Vector3((x + 0.5f) * cell.x, (y + 0.5f) * cell.y, (z + 0.5f) * cell.z);

                        if (isInside(point))
                        {
                            points.Add(point);
                        }
                    }
                }
            }

            return points;
        }

        /// <summary>
        /// Within radius of the capsule's axis segment, which runs along its direction (0 x, 1 y,
        /// 2 z) and stops radius short of each end.
        /// </summary>
        private static bool IsInsideCapsule(CapsuleCollider capsule, Vector3 point)
        {
            Vector3 axis = capsule.direction == 0 ? Vector3.right : (capsule.direction == 2 ? Vector3.forward : Vector3.up);
            float halfSegment = Mathf.Max(0f, capsule.height * 0.5f - capsule.radius);
            Vector3 a = capsule.center - axis * halfSegment;
            Vector3 b = capsule.center + axis * halfSegment;
            return MathUtils.DistanceToSegment(a, b, point) <= capsule.radius;
        }

        /// <summary>
        /// Behind (or on) the plane of every triangle, with outward normals from Unity's clockwise
        /// front faces.
        /// </summary>
        private static bool IsInsideConvexMesh(Vector3[] vertices, int[] triangles, Vector3 point)
        {
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                Vector3 a = vertices[triangles[i]];
                Vector3 normal = Vector3.Cross(vertices[triangles[i + 1]] - a, vertices[triangles[i + 2]] - a);

                if (Vector3.Dot(point - a, normal) > 0f)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// How many triangles a ray from the point crosses (Moller-Trumbore test).
        /// </summary>
        private static int CountCrossings(Vector3[] vertices, int[] triangles, Vector3 origin)
        {
            const float Epsilon = 1e-7f;
            int crossings = 0;

            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                Vector3 a = vertices[triangles[i]];
                Vector3 edge1 = vertices[triangles[i + 1]] - a;
                Vector3 edge2 = vertices[triangles[i + 2]] - a;
                Vector3 p = Vector3.Cross(ParityRayDirection, edge2);
                float determinant = Vector3.Dot(edge1, p);

                if (Mathf.Abs(determinant) < Epsilon)
                {
                    continue;
                }

                float inverse = 1f / determinant;
                Vector3 toOrigin = origin - a;
                float u = Vector3.Dot(toOrigin, p) * inverse;

                if (u < 0f || u > 1f)
                {
                    continue;
                }

                Vector3 q = Vector3.Cross(toOrigin, edge1);
                float v = Vector3.Dot(ParityRayDirection, q) * inverse;

                if (v < 0f || u + v > 1f)
                {
                    continue;
                }

                if (Vector3.Dot(edge2, q) * inverse > Epsilon)
                {
                    crossings++;
                }
            }

            return crossings;
        }
    }
}
