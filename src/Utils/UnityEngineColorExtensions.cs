using UnityEngine;

namespace IXNOREN.Utils
{
    /// <summary>
    /// Color is a value type, so SetA returns a copy with the new alpha and leaves the original
    /// as it was.
    /// </summary>
    public static class UnityEngineColorExtensions
    {
        public static Color SetA(this Color color, float a)
        {
            return new Color(color.r, color.g, color.b, a);
        }
    }
}
