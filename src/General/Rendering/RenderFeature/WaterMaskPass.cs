using System.Collections.Generic;
using UnityEngine;
using IXNOREN.World;

namespace IXNOREN.General.Rendering.RenderFeature
{
    /// <summary>
    /// Holds the meshes the renderer draws into the water mask. The drawing is the renderer's own;
    /// this keeps the register of masks.
    /// </summary>
    public static class WaterMaskPass
    {
        private static readonly List<WaterMask> WaterMasks = new List<WaterMask>();

        /// <summary>
        /// The mask texture the renderer draws into; null until the renderer provides one.
        /// </summary>
        public static RenderTexture WaterMaskRef { get; private set; }

        public static void AddWaterMask(WaterMask item)
        {
            WaterMasks.Add(item);
        }

        public static void RemoveWaterMask(WaterMask item)
        {
            WaterMasks.Remove(item);
        }
    }
}
