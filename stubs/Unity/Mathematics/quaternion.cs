// Stand-in for Unity.Mathematics' quaternion: its value as a float4, identity, and conversion to and
// from UnityEngine.Quaternion.
#pragma warning disable CS8981 // The package names its types in lower case.
namespace Unity.Mathematics
{
    /// <summary>
    /// A rotation stored as (x, y, z, w) in value; converts implicitly to and from
    /// UnityEngine.Quaternion.
    /// </summary>
    public struct quaternion
    {
        public float4 value;

        public static readonly quaternion identity = new quaternion(0f, 0f, 0f, 1f);

        public quaternion(float x, float y, float z, float w)
        {
            value = new float4(x, y, z, w);
        }

        public quaternion(float4 value)
        {
            this.value = value;
        }

        public static implicit operator quaternion(UnityEngine.Quaternion q) => new quaternion(q.x, q.y, q.z, q.w);

        public static implicit operator UnityEngine.Quaternion(quaternion q) => new UnityEngine.Quaternion(q.value.x, q.value.y, q.value.z, q.value.w);
    }
}
