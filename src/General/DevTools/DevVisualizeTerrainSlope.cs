/*
 * Exports the world terrain's steepness data from GetAllSteepness01 to a PNG named
 * VisualizeSteepness, using the heightmap image helper.
 */
using IXNOREN.Utils;

namespace IXNOREN.General.DevTools {
    public sealed class DevVisualizeTerrainSlope : IXNORENBehaviour {
        public UnityEngine.UI.RawImage PreviewImage;
        public UnityEngine.Texture2D Texture;

        private void Visualize() {
            TextureUtils.DebugSaveHeightmapToPng(Systems.World.Terrain.GetAllSteepness01(), "VisualizeSteepness");
        }
    }
}
