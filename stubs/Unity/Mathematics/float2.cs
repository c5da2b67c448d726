// Stand-in for Unity.Mathematics' float2: two float components, converting to Vector2.
namespace Unity.Mathematics
{
    /// <summary>
    /// A two-component float vector; converts implicitly to UnityEngine.Vector2.
    /// </summary>
    public struct float2
    {
        public float x;
        public float y;

        public float2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static implicit operator UnityEngine.Vector2(float2 v) => new UnityEngine.Vector2(v.x, v.y);
    }
}
