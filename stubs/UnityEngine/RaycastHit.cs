// Stand-in for UnityEngine's RaycastHit: what a cast hit (the queries of Physics and Collider.Raycast fill it).
// An empty one has no collider and zero point, normal and distance.
namespace UnityEngine
{
    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }

        /// <summary>The transform of the Rigidbody the collider hit is attached to, else the collider's; null when none was hit.</summary>
        public Transform transform => collider == null ? null : collider.AttachedRigidbody != null ? collider.AttachedRigidbody.transform : collider.transform;
    }
}
