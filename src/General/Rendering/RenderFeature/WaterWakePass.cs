using System.Collections.Generic;
using UnityEngine;
using IXNOREN.Entities.Vehicles;

namespace IXNOREN.General.Rendering.RenderFeature
{
    /// <summary>
    /// Holds the boat wakes the renderer draws into the water wake texture. The drawing is the
    /// renderer's own; this keeps the register of wakes.
    /// </summary>
    public static class WaterWakePass
    {
        private static readonly List<BoatWake> WaterWakes = new List<BoatWake>();

        public static int WaterWakeCount => WaterWakes.Count;

        /// <summary>
        /// The texture the renderer draws the wakes into; null until the renderer provides one.
        /// </summary>
        public static RenderTexture WaterWakeRenderTexture { get; private set; }

        public static void AddWaterWake(BoatWake item)
        {
            WaterWakes.Add(item);
        }

        public static void RemoveWaterWake(BoatWake item)
        {
            WaterWakes.Remove(item);
        }
    }
}
