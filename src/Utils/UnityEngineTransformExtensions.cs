using UnityEngine;

namespace IXNOREN.Utils
{
    /// <summary>
    /// Transform edits by components.
    /// </summary>
    public static class UnityEngineTransformExtensions
    {
        /// <summary>
        /// Sets the world position.
        /// </summary>
        public static void SetPosition(this Transform transform, float x, float y, float z)
        {
            transform.position = new Vector3(x, y, z);
        }
    }
}
