// Stand-in for UnityEngine's Collider: keeps enabled and the trigger flag, gives its world bounds and closest point
// from its shape and transform, and answers the physics queries (Physics, Collider.Raycast) for its shape. Nothing
// is simulated: it stops nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The kinds give their shape as a box in the transform's space (LocalBounds); the world bounds are that box
    /// carried through the transform. A kind with an exact answer replaces the box's in ClosestPoint and Sweep.
    /// </summary>
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>The world-space box around the collider.</summary>
        public virtual Bounds bounds => Renderer.ToWorldBounds(transform, LocalBounds());

        /// <summary>
        /// The point of the collider nearest to position (position itself when inside); here the nearest point of
        /// its box, found in the transform's space.
        /// </summary>
        public virtual Vector3 ClosestPoint(Vector3 position)
        {
            return transform.TransformPoint(LocalBounds().ClosestPoint(transform.InverseTransformPoint(position)));
        }

        /// <summary>A ray cast against this collider alone, when it is enabled and in the scene.</summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            if (!enabled || !gameObject.activeInHierarchy || !Sweep(ray.Origin, ray.Direction, 0f, maxDistance, out float distance, out Vector3 normal))
            {
                return false;
            }
            hitInfo = new RaycastHit { collider = this, point = ray.Origin + ray.Direction * distance, normal = normal, distance = distance };
            return true;
        }

        /// <summary>The Rigidbody on its GameObject or the nearest parent's; null when none.</summary>
        internal Rigidbody AttachedRigidbody => GetComponentInParent<Rigidbody>(true);

        /// <summary>Whether a sphere touches or overlaps the collider: its closest point lies within radius.</summary>
        internal virtual bool OverlapsSphere(Vector3 center, float radius)
        {
            return (ClosestPoint(center) - center).sqrMagnitude <= radius * radius;
        }

        /// <summary>Whether a box (world center, rotation, half extents) overlaps the collider's box: no separating axis.</summary>
        internal bool OverlapsBox(Vector3 center, Quaternion rotation, Vector3 halfExtents)
        {
            GetBox(out Vector3 ownCenter, out Quaternion ownRotation, out Vector3 ownHalfExtents);
            var axes = new List<Vector3> { rotation * Vector3.right, rotation * Vector3.up, rotation * Vector3.forward, ownRotation * Vector3.right, ownRotation * Vector3.up, ownRotation * Vector3.forward };
            for (int i = 0; i < 3; ++i)
            {
                for (int j = 3; j < 6; ++j)
                {
                    axes.Add(Vector3.Cross(axes[i], axes[j]));
                }
            }
            foreach (Vector3 axis in axes)
            {
                if (axis.sqrMagnitude > 1e-8f && Mathf.Abs(Vector3.Dot(axis, ownCenter - center)) > Reach(axis, rotation, halfExtents) + Reach(axis, ownRotation, ownHalfExtents))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Sweeps a sphere of radius (0: a ray) from origin along the unit direction: the distance at which it first
        /// touches the collider from outside, within maxDistance, and the collider's outward normal there. False when
        /// it misses or starts inside. Here the collider's box grown by radius (its corners are not rounded).
        /// </summary>
        internal virtual bool Sweep(Vector3 origin, Vector3 direction, float radius, float maxDistance, out float distance, out Vector3 normal)
        {
            GetBox(out Vector3 center, out Quaternion rotation, out Vector3 halfExtents);
            return CastBox(origin, direction, center, rotation, halfExtents + new Vector3(radius, radius, radius), out distance, out _, out normal)
                && distance >= 0f && distance <= maxDistance;
        }

        /// <summary>
        /// Sweeps a box (rotation, half extents) from center along the unit direction, as Sweep does a sphere: the
        /// collider's box grown by the swept box's reach along each of its axes (exact when the boxes are aligned).
        /// </summary>
        internal bool SweepBox(Vector3 center, Vector3 direction, Quaternion rotation, Vector3 halfExtents, float maxDistance, out float distance, out Vector3 normal)
        {
            GetBox(out Vector3 ownCenter, out Quaternion ownRotation, out Vector3 ownHalfExtents);
            var grown = new Vector3(Reach(ownRotation * Vector3.right, rotation, halfExtents), Reach(ownRotation * Vector3.up, rotation, halfExtents), Reach(ownRotation * Vector3.forward, rotation, halfExtents));
            return CastBox(center, direction, ownCenter, ownRotation, ownHalfExtents + grown, out distance, out _, out normal)
                && distance >= 0f && distance <= maxDistance;
        }

        /// <summary>The shape as a box in the transform's space: an empty box at its origin for a collider of no known shape.</summary>
        protected virtual Bounds LocalBounds()
        {
            return new Bounds(Vector3.zero, Vector3.zero);
        }

        /// <summary>The collider's box in the world: LocalBounds placed, turned and scaled by the transform.</summary>
        protected void GetBox(out Vector3 center, out Quaternion rotation, out Vector3 halfExtents)
        {
            Bounds local = LocalBounds();
            Vector3 scale = transform.lossyScale;
            center = transform.TransformPoint(local.center);
            rotation = transform.rotation;
            halfExtents = Vector3.Scale(local.extents, new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
        }

        /// <summary>
        /// Where a line from origin along direction enters and leaves a box (negative when behind the origin), and the
        /// outward normal of the face it enters by; false when it misses the box.
        /// </summary>
        protected static bool CastBox(Vector3 origin, Vector3 direction, Vector3 center, Quaternion rotation, Vector3 halfExtents, out float enter, out float exit, out Vector3 normal)
        {
            Quaternion inverse = Quaternion.Inverse(rotation);
            Vector3 from = inverse * (origin - center);
            Vector3 along = inverse * direction;
            enter = float.NegativeInfinity;
            exit = float.PositiveInfinity;
            Vector3 face = Vector3.zero;
            bool crosses = Slab(from.x, along.x, halfExtents.x, Vector3.right, ref enter, ref exit, ref face)
                && Slab(from.y, along.y, halfExtents.y, Vector3.up, ref enter, ref exit, ref face)
                && Slab(from.z, along.z, halfExtents.z, Vector3.forward, ref enter, ref exit, ref face);
            normal = rotation * face;
            return crosses && enter <= exit;
        }

        /// <summary>Where a sphere cast (a ray against a sphere) enters it; false when it misses or starts inside.</summary>
        protected static bool CastSphere(Vector3 origin, Vector3 direction, float maxDistance, Vector3 center, float radius, out float distance, out Vector3 normal)
        {
            Vector3 offset = origin - center;
            float half = Vector3.Dot(offset, direction);
            float outside = offset.sqrMagnitude - radius * radius;
            float discriminant = half * half - outside;
            distance = -half - Mathf.Sqrt(Mathf.Max(discriminant, 0f));
            normal = (offset + direction * distance).normalized;
            return outside > 0f && discriminant >= 0f && distance >= 0f && distance <= maxDistance;
        }

        /// <summary>Half the length of a box's shadow on axis.</summary>
        private static float Reach(Vector3 axis, Quaternion rotation, Vector3 halfExtents)
        {
            return Mathf.Abs(Vector3.Dot(axis, rotation * Vector3.right)) * halfExtents.x
                + Mathf.Abs(Vector3.Dot(axis, rotation * Vector3.up)) * halfExtents.y
                + Mathf.Abs(Vector3.Dot(axis, rotation * Vector3.forward)) * halfExtents.z;
        }

        /// <summary>Narrows a line's span inside a box to one pair of its faces; false when the line runs outside them.</summary>
        private static bool Slab(float from, float along, float half, Vector3 axis, ref float enter, ref float exit, ref Vector3 face)
        {
            if (Mathf.Abs(along) < 1e-12f)
            {
                return Mathf.Abs(from) <= half;
            }
            float near = (-Mathf.Sign(along) * half - from) / along;
            float far = (Mathf.Sign(along) * half - from) / along;
            if (near > enter)
            {
                enter = near;
                face = axis * -Mathf.Sign(along);
            }
            exit = Mathf.Min(exit, far);
            return true;
        }
    }
}
