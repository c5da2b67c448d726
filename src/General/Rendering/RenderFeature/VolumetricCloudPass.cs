using UnityEngine;

namespace IXNOREN.General.Rendering.RenderFeature
{
    /// <summary>
    /// The renderer's volumetric cloud pass. The drawing is the renderer's own; this holds the
    /// cloud material it draws with.
    /// </summary>
    public static class VolumetricCloudPass
    {
        /// <summary>
        /// The cloud material set on the renderer; null until the renderer provides one.
        /// </summary>
        public static Material CloudMaterialPrefab { get; private set; }
    }
}
