using System.Collections.Generic;

namespace IXNOREN.General.Rendering.RenderFeature
{
    /// <summary>
    /// Holds the light sources the renderer draws into its light source texture. The drawing is the
    /// renderer's own; this keeps the register of sources.
    /// </summary>
    public static class LightSourceTexturePass
    {
        private static readonly List<LightSourceRenderer> LightSources = new List<LightSourceRenderer>();

        public static void AddLightSource(LightSourceRenderer item)
        {
            LightSources.Add(item);
        }

        public static void RemoveLightSource(LightSourceRenderer item)
        {
            LightSources.Remove(item);
        }
    }
}
