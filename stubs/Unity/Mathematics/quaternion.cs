// Stand-in for Unity.Mathematics' quaternion: its value as a float4, and identity.
#pragma warning disable CS8981 // The package names its types in lower case.
namespace Unity.Mathematics
{
    /// <summary>
    /// A rotation stored as (x, y, z, w) in value.
    /// </summary>
    public struct quaternion
    {
        public float4 value;

        public static readonly quaternion identity = new quaternion(0f, 0f, 0f, 1f);

        public quaternion(float x, float y, float z, float w)
        {
            value = new float4(x, y, z, w);
        }
    }
}
