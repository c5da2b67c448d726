/*
 * Resamples SourceImage with bilinear interpolation into a square texture of OutputDimensions per
 * side and saves it as a PNG for inspection. Sample coordinates run from 0 up to just under 1 in
 * steps of 1/OutputDimensions. With 4 outputs, for example, the samples fall at 0, 0.25, 0.5 and
 * 0.75 on each axis.
 */
using IXNOREN.Utils;

namespace IXNOREN.General.DevTools {
    public sealed class DevVisualizeInterpolation : IXNORENBehaviour {
        public UnityEngine.Texture2D SourceImage;
        public int OutputDimensions;

        private void PerformBilinearInterpolation() {
            // GetPixels requires a texture with Read/Write enabled, so unreadable sources are
            // rejected before any read.
            if (SourceImage == null || !SourceImage.isReadable) {
                Logger.Error("Invalid source image. Must be non-null and readable.");
                return;
            }

            var sourcePixels = SourceImage.GetPixels();
            var outPixels = new UnityEngine.Color[OutputDimensions * OutputDimensions];

            float u = 1f / OutputDimensions;
            float v = 1f / OutputDimensions;
            for (int z = 0; z < OutputDimensions; z++) {
                for (int x = 0; x < OutputDimensions; x++) {
                    outPixels[x + z * OutputDimensions] = Interpolation.SampleBilinear(sourcePixels, SourceImage.width, SourceImage.height, x * u, z * v);
                }
            }

            var outTexture = new UnityEngine.Texture2D(OutputDimensions, OutputDimensions);
            outTexture.SetPixels(outPixels);
            outTexture.Apply();

            TextureUtils.DebugSavePng(outTexture, "VisualizeInterpolation_Bilinear", false);
        }
    }
}
