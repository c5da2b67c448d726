using UnityEngine;

namespace IXNOREN.Utils
{
    /// <summary>
    /// Offsets of Vector2 and its swizzle into 3D, n standing for zero: (1, 2).xny() is (1, 0, 2),
    /// a 2D direction laid on the ground plane.
    /// </summary>
    public static class UnityEngineVector2Extensions
    {
        /// <summary>
        /// Adds value to both components, e.g. to shift a (min, max) range.
        /// </summary>
        public static Vector2 Add(this Vector2 v, float value)
        {
            return new Vector2(v.x + value, v.y + value);
        }

        public static Vector2 Add(this Vector2 v, float x, float y)
        {
            return new Vector2(v.x + x, v.y + y);
        }

        public static Vector3 xny(this Vector2 v)
        {
            return new Vector3(v.x, 0f, v.y);
        }
    }
}
