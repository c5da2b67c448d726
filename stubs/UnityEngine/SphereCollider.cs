// Stand-in for UnityEngine's SphereCollider: keeps its center and radius, gives its bounds and closest point, and
// is swept against as a sphere (box queries see its box). Collides with nothing.
namespace UnityEngine
{
    /// <summary>
    /// In the world the radius is scaled by the largest of the transform's scales, as the engine does.
    /// </summary>
    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;

        public override Bounds bounds
        {
            get
            {
                float diameter = 2f * WorldRadius;
                return new Bounds(transform.TransformPoint(center), new Vector3(diameter, diameter, diameter));
            }
        }

        public override Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 worldCenter = transform.TransformPoint(center);
            Vector3 offset = position - worldCenter;
            float worldRadius = WorldRadius;
            return offset.magnitude <= worldRadius ? position : worldCenter + offset.normalized * worldRadius;
        }

        internal override bool Sweep(Vector3 origin, Vector3 direction, float radius, float maxDistance, out float distance, out Vector3 normal)
        {
            return CastSphere(origin, direction, maxDistance, transform.TransformPoint(center), WorldRadius + radius, out distance, out normal);
        }

        protected override Bounds LocalBounds()
        {
            return new Bounds(center, new Vector3(2f * radius, 2f * radius, 2f * radius));
        }

        private float WorldRadius
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                return radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Max(Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
            }
        }
    }
}
