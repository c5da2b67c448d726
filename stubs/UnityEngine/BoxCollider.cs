// Stand-in for UnityEngine's BoxCollider: keeps its center and size; its box in the transform's space is its shape,
// so the Collider's bounds, closest point and queries are exact for it. Collides with nothing.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        protected override Bounds LocalBounds()
        {
            return new Bounds(center, size);
        }
    }
}
