using UnityEngine;

namespace IXNOREN.Utils
{
    /// <summary>
    /// Component-wise product and the xyz swizzle of Vector4.
    /// </summary>
    public static class UnityEngineVector4Extensions
    {
        public static Vector4 Multiply(this Vector4 a, Vector4 b)
        {
            return new Vector4(a.x * b.x, a.y * b.y, a.z * b.z, a.w * b.w);
        }

        public static Vector3 xyz(this Vector4 v)
        {
            return new Vector3(v.x, v.y, v.z);
        }
    }
}
