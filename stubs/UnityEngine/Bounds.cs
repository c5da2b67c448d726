// Stand-in for UnityEngine's Bounds: an axis-aligned box (center and extents) with its corners, containment,
// overlap and closest-point tests.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// An axis-aligned box held as its center and extents (half its size).
    /// </summary>
    public struct Bounds : IEquatable<Bounds>
    {
        private Vector3 Center;
        private Vector3 Extents;

        /// <summary>A box around center whose full size is size.</summary>
        public Bounds(Vector3 center, Vector3 size)
        {
            Center = center;
            Extents = size * 0.5f;
        }

        public Vector3 center
        {
            get => Center;
            set => Center = value;
        }

        /// <summary>Half the size.</summary>
        public Vector3 extents
        {
            get => Extents;
            set => Extents = value;
        }

        /// <summary>Twice the extents.</summary>
        public Vector3 size
        {
            get => Extents * 2f;
            set => Extents = value * 0.5f;
        }

        /// <summary>center - extents; setting it keeps max where it is.</summary>
        public Vector3 min
        {
            get => Center - Extents;
            set => SetMinMax(value, max);
        }

        /// <summary>center + extents; setting it keeps min where it is.</summary>
        public Vector3 max
        {
            get => Center + Extents;
            set => SetMinMax(min, value);
        }

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            Extents = (max - min) * 0.5f;
            Center = min + Extents;
        }

        /// <summary>True when point lies inside the box or on its faces.</summary>
        public bool Contains(Vector3 point)
        {
            Vector3 lo = min;
            Vector3 hi = max;
            return point.x >= lo.x && point.x <= hi.x
                && point.y >= lo.y && point.y <= hi.y
                && point.z >= lo.z && point.z <= hi.z;
        }

        /// <summary>True when the two boxes overlap or touch.</summary>
        public bool Intersects(Bounds bounds)
        {
            Vector3 lo = min;
            Vector3 hi = max;
            Vector3 otherLo = bounds.min;
            Vector3 otherHi = bounds.max;
            return lo.x <= otherHi.x && hi.x >= otherLo.x
                && lo.y <= otherHi.y && hi.y >= otherLo.y
                && lo.z <= otherHi.z && hi.z >= otherLo.z;
        }

        /// <summary>The point of the box nearest to point; point itself when it is inside.</summary>
        public Vector3 ClosestPoint(Vector3 point)
        {
            Vector3 lo = min;
            Vector3 hi = max;
            return new Vector3(Mathf.Clamp(point.x, lo.x, hi.x), Mathf.Clamp(point.y, lo.y, hi.y), Mathf.Clamp(point.z, lo.z, hi.z));
        }

        public static bool operator ==(Bounds lhs, Bounds rhs) => lhs.Center == rhs.Center && lhs.Extents == rhs.Extents;
        public static bool operator !=(Bounds lhs, Bounds rhs) => !(lhs == rhs);

        public bool Equals(Bounds other) => Center.Equals(other.Center) && Extents.Equals(other.Extents);
        public override bool Equals(object other) => other is Bounds b && Equals(b);
        public override int GetHashCode() => HashCode.Combine(Center, Extents);

        public override string ToString() => "Center: " + Center + ", Extents: " + Extents;
    }
}
