// Stand-in for UnityEngine's BoxCollider: keeps its center and size, gives its bounds and closest point.
// Collides with nothing.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        /// <summary>The point of the box nearest to position, found in the box's own space.</summary>
        public override Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 local = transform.InverseTransformPoint(position);
            Vector3 half = size * 0.5f;
            var clamped = new Vector3(
                Mathf.Clamp(local.x, center.x - half.x, center.x + half.x),
                Mathf.Clamp(local.y, center.y - half.y, center.y + half.y),
                Mathf.Clamp(local.z, center.z - half.z, center.z + half.z));
            return transform.TransformPoint(clamped);
        }

        protected override Bounds LocalBounds()
        {
            return new Bounds(center, size);
        }
    }
}
