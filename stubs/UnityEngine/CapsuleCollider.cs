// Stand-in for UnityEngine's CapsuleCollider: keeps its center, radius, height and direction, and gives its
// bounds. Collides with nothing.
namespace UnityEngine
{
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;

        /// <summary>The whole height, end caps included.</summary>
        public float height { get; set; } = 2f;

        /// <summary>The axis the capsule lies along: 0 for X, 1 for Y, 2 for Z.</summary>
        public int direction { get; set; } = 1;

        protected override Bounds LocalBounds()
        {
            float width = 2f * radius;
            float length = Mathf.Max(height, width);
            return new Bounds(center, new Vector3(direction == 0 ? length : width, direction == 1 ? length : width, direction == 2 ? length : width));
        }
    }
}
