// Stand-in for Unity.Mathematics' float4: four float components (a quaternion's value), converting
// to and from Vector4.
namespace Unity.Mathematics
{
    /// <summary>
    /// A four-component float vector; converts implicitly to and from UnityEngine.Vector4.
    /// </summary>
    public struct float4
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public float4(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static implicit operator float4(UnityEngine.Vector4 v) => new float4(v.x, v.y, v.z, v.w);

        public static implicit operator UnityEngine.Vector4(float4 v) => new UnityEngine.Vector4(v.x, v.y, v.z, v.w);
    }
}
