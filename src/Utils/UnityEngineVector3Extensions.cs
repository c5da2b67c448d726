using UnityEngine;

namespace IXNOREN.Utils
{
    /// <summary>
    /// Swizzles and component edits of Vector3; a swizzle names the components to keep, n
    /// standing for zero: (1, 2, 3).xnz() is (1, 0, 3).
    /// </summary>
    public static class UnityEngineVector3Extensions
    {
        public static Vector3 xnz(this Vector3 v)
        {
            return new Vector3(v.x, 0f, v.z);
        }

        public static Vector3 nyn(this Vector3 v)
        {
            return new Vector3(0f, v.y, 0f);
        }

        public static Vector3 zxy(this Vector3 v)
        {
            return new Vector3(v.z, v.x, v.y);
        }

        public static Vector2 xz(this Vector3 v)
        {
            return new Vector2(v.x, v.z);
        }

        /// <summary>
        /// Adds value to every component.
        /// </summary>
        public static Vector3 Add(this Vector3 v, float value)
        {
            return new Vector3(v.x + value, v.y + value, v.z + value);
        }

        public static Vector3 AddY(this Vector3 v, float y)
        {
            return new Vector3(v.x, v.y + y, v.z);
        }

        public static Vector3 SetY(this Vector3 v, float y)
        {
            return new Vector3(v.x, y, v.z);
        }
    }
}
