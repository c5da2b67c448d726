// Stand-in for Unity.Mathematics' float4: four float components (a quaternion's value).
namespace Unity.Mathematics
{
    /// <summary>
    /// A four-component float vector.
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
    }
}
