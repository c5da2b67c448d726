// Stand-in for UnityEngine's CapsuleCollider: keeps its center, radius, height and direction, and gives its
// bounds and closest point; casts and box queries see its box. Collides with nothing.
namespace UnityEngine
{
    /// <summary>
    /// In the world the radius is scaled by the larger of the two scales across its axis, the height by the scale
    /// along it.
    /// </summary>
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;

        /// <summary>The whole height, end caps included.</summary>
        public float height { get; set; } = 2f;

        /// <summary>The axis the capsule lies along: 0 for X, 1 for Y, 2 for Z.</summary>
        public int direction { get; set; } = 1;

        /// <summary>The nearest point of the capsule: around the nearest point of the segment between its caps' centres.</summary>
        public override Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 scale = transform.lossyScale;
            scale = new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z));
            Vector3 axis = direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up;
            float worldRadius = radius * (direction == 0 ? Mathf.Max(scale.y, scale.z) : direction == 2 ? Mathf.Max(scale.x, scale.y) : Mathf.Max(scale.x, scale.z));
            float half = Mathf.Max(0f, height * Vector3.Dot(scale, axis) * 0.5f - worldRadius);
            Vector3 worldCenter = transform.TransformPoint(center);
            Vector3 worldAxis = transform.rotation * axis;
            Vector3 onAxis = worldCenter + worldAxis * Mathf.Clamp(Vector3.Dot(position - worldCenter, worldAxis), -half, half);
            Vector3 offset = position - onAxis;
            return offset.magnitude <= worldRadius ? position : onAxis + offset.normalized * worldRadius;
        }

        protected override Bounds LocalBounds()
        {
            float width = 2f * radius;
            float length = Mathf.Max(height, width);
            return new Bounds(center, new Vector3(direction == 0 ? length : width, direction == 1 ? length : width, direction == 2 ? length : width));
        }
    }
}
