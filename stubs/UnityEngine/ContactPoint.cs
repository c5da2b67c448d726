// Stand-in for UnityEngine's ContactPoint: one point of a contact (none happens here).
namespace UnityEngine
{
    public struct ContactPoint
    {
        public Vector3 point { get; }
        public Vector3 normal { get; }
    }
}
