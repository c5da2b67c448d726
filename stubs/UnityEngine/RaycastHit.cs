// Stand-in for UnityEngine's RaycastHit: what a cast hit. Queries here hit nothing, so one is only ever empty
// (no collider, zero point, normal and distance).
namespace UnityEngine
{
    public struct RaycastHit
    {
        public Collider collider { get; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }

        /// <summary>The transform of the collider hit; null when none was.</summary>
        public Transform transform => collider != null ? collider.transform : null;
    }
}
