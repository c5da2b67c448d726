using System.Globalization;
using UnityEngine;

namespace IXNOREN.Utils
{
    /// <summary>
    /// Named colours of the game and colour helpers. Nothing is fully transparent black.
    /// </summary>
    public static class Colors
    {
        public static readonly Color Nothing = new Color(0f, 0f, 0f, 0f);
        public static readonly Color Purple = new Color(0.5f, 0f, 0.5f, 1f);
        public static readonly Color LightGreen = new Color(0.565f, 0.933f, 0.565f, 1f);

        public static readonly Color BuildablePreviewValidOutlineColor = new Color(0f, 1f, 0f, 1f);
        public static readonly Color BuildablePreviewInvalidOutlineColor = new Color(1f, 0f, 0f, 1f);
        public static readonly Color BuildableTargetOutlineColor = new Color(1f, 0.92f, 0.016f, 1f);

        /// <summary>
        /// True when red, green and blue are all zero, whatever the alpha.
        /// </summary>
        public static bool IsBlack(Color color)
        {
            return color.r.IsZero() && color.g.IsZero() && color.b.IsZero();
        }

        /// <summary>
        /// Parses "#RRGGBB" or "#RRGGBBAA" (the '#' may be left out); a colour without alpha is
        /// opaque. Text that does not parse gives Nothing and logs an error.
        /// </summary>
        public static Color FromHex(string hex)
        {
            string digits = hex != null && hex.StartsWith("#") ? hex.Substring(1) : hex;

            if (digits == null || (digits.Length != 6 && digits.Length != 8)
                || !uint.TryParse(digits, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint value))
            {
                Logger.Error($"'{hex}' is not a hex colour.");
                return Nothing;
            }

            if (digits.Length == 6)
            {
                value = (value << 8) | 0xFF;
            }

            return new Color(
                ((value >> 24) & 0xFF) / 255f,
                ((value >> 16) & 0xFF) / 255f,
                ((value >> 8) & 0xFF) / 255f,
                (value & 0xFF) / 255f);
        }
    }
}
