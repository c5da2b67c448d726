/*
 * Checks whether the device supports four texture and render-texture formats, logging an error for
 * each unsupported one and returning false if any is missing.
 */
using UnityEngine;

namespace IXNOREN.Utils
{
    public static class SystemRequirements
    {
        public static bool MeetsSystemRequirements()
        {
            var reqsMet = true;

            // Ensure texture support
            if (!SystemInfo.SupportsTextureFormat(TextureFormat.RGBA32))
            {
                // Each failure is assigned instead of returned, so every unsupported format is
                // logged before the result is returned.
                reqsMet = Error("Does not support the RGBA32 texture format.");
            }

            if (!SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.ARGB32))
            {
                reqsMet = Error("Does not support the ARGB32 render texture format.");
            }

            if (!SystemInfo.SupportsTextureFormat(TextureFormat.RGBAFloat))
            {
                reqsMet = Error("Does not support the RGBAFloat texture format.");
            }

            if (!SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.ARGBFloat))
            {
                reqsMet = Error("Does not support the ARGBFloat render texture format.");
            }

            return reqsMet;
        }

        /// <summary>
        /// Logs with a fixed prefix and always returns false, so callers can assign the result
        /// inline.
        /// </summary>
        private static bool Error(string message)
        {
            Logger.Error("[System Requirements] " + message);
            return false;
        }
    }
}
