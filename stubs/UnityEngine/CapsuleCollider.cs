// Stand-in for UnityEngine's CapsuleCollider: keeps its center, radius and height, and gives its bounds (the
// capsule lying along its Y axis, the engine's default direction). Collides with nothing.
namespace UnityEngine
{
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;

        /// <summary>The whole height, end caps included.</summary>
        public float height { get; set; } = 2f;

        protected override Bounds LocalBounds()
        {
            float width = 2f * radius;
            return new Bounds(center, new Vector3(width, Mathf.Max(height, width), width));
        }
    }
}
