using UnityEngine;

namespace IXNOREN.Utils
{
    /// <summary>
    /// Swizzles of Vector2 into 3D, n standing for zero: (1, 2).xny() is (1, 0, 2), a 2D
    /// direction laid on the ground plane.
    /// </summary>
    public static class UnityEngineVector2Extensions
    {
        public static Vector3 xny(this Vector2 v)
        {
            return new Vector3(v.x, 0f, v.y);
        }
    }
}
