// Stand-in for UnityEngine's ColorUtility: a colour as an HTML hex string.
using System.Globalization;

namespace UnityEngine
{
    public static class ColorUtility
    {
        /// <summary>"RRGGBB": each channel clamped to 0..1, scaled to 0..255 and rounded, in upper-case hex.</summary>
        public static string ToHtmlStringRGB(Color color)
        {
            return ToByte(color.r).ToString("X2", CultureInfo.InvariantCulture)
                + ToByte(color.g).ToString("X2", CultureInfo.InvariantCulture)
                + ToByte(color.b).ToString("X2", CultureInfo.InvariantCulture);
        }

        private static byte ToByte(float channel)
        {
            return (byte)System.MathF.Round(Mathf.Clamp01(channel) * 255f);
        }
    }
}
