using UnityEngine;

namespace IXNOREN.Utils
{
    /// <summary>
    /// Clamps coordinates into a Bounds on one axis, min and max included. The int forms clamp to
    /// the bounds' limits truncated to whole cells.
    /// </summary>
    public static class BoundsExtensions
    {
        public static int ClampX(this Bounds bounds, int x)
        {
            return Mathf.Clamp(x, (int)bounds.min.x, (int)bounds.max.x);
        }

        public static float ClampX(this Bounds bounds, float x)
        {
            return Mathf.Clamp(x, bounds.min.x, bounds.max.x);
        }

        public static int ClampZ(this Bounds bounds, int z)
        {
            return Mathf.Clamp(z, (int)bounds.min.z, (int)bounds.max.z);
        }

        public static float ClampZ(this Bounds bounds, float z)
        {
            return Mathf.Clamp(z, bounds.min.z, bounds.max.z);
        }
    }
}
