using System.Collections.Generic;
using IXNOREN.World;

namespace IXNOREN.General.Rendering.RenderFeature
{
    /// <summary>
    /// Holds the meshes the renderer draws into the detail mask, which hides terrain detail under
    /// them. The drawing is the renderer's own; this keeps the register of blockers.
    /// </summary>
    public static class DetailMaskPass
    {
        private static readonly List<HidesDetailLayer> DetailBlockers = new List<HidesDetailLayer>();

        /// <summary>
        /// Meshes farther than this from the camera stay out of the mask. It follows the grass
        /// render distance, since detail beyond it is not drawn.
        /// </summary>
        public static float MaskRange => GameOptions.Graphics.GetGrassRenderDistance();

        public static void AddDetailBlocker(HidesDetailLayer item)
        {
            DetailBlockers.Add(item);
        }

        public static void RemoveDetailBlocker(HidesDetailLayer item)
        {
            DetailBlockers.Remove(item);
        }
    }
}
