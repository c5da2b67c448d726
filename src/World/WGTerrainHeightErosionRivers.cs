/*
 * Replaces the local heightmap with an erosion gradient built from the zone's river network. Band
 * weights come from GradientWeights, and the network's gradient grid is resampled bilinearly into
 * LocalHeightmap at zone resolution. With no network or no rivers it logs an error, leaves
 * LocalHeightmap null and returns.
 */
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.World
{
    public sealed class WGTerrainHeightErosionRivers : WGTerrainHeightModuleBase
    {
        public enum RiverGradientWeights
        {
            Equal,
            FavorNearSmall,
            FavorFarLarge
        }

        public float MaxInfluenceDistance = 40f;

        public float Persistence = 0.35f;

        public RiverGradientWeights GradientWeights;

        public override string Name => "Erosion (Rivers)";

        public override void Generate()
        {
            if (Zone.RiverNetwork == null || Zone.RiverNetwork.Rivers.Count == 0)
            {
                Logger.Error($"Unable to run river erosion. There are no rivers!");
                LocalHeightmap = null;
                return;
            }

            (float near, float nearMid, float farMid, float far) = GetGradientBandWeights();

            Logger.Info($"Generating erosion gradient map ...");
            float[,] result = Zone.RiverNetwork.GenerateRiverGradient(MaxInfluenceDistance, Persistence, near, nearMid, farMid, far, 8);

            Logger.Info($"Extrapolating erosion gradient ...");
            // Sample coordinates run from 0 to one texel short of 1, e.g. 0 to 1023/1024 for a
            // 1024 zone; LocalHeightmap is indexed x first, then z.
            float texel = 1f / Zone.ZoneDimensions;
            for (int i = 0; i < Zone.ZoneDimensions; ++i)
            {
                float z = i * texel;
                for (int j = 0; j < Zone.ZoneDimensions; ++j)
                {
                    float x = j * texel;

                    LocalHeightmap[j, i] = Interpolation.SampleBilinear(result, x, z);
                }
            }
        }

        /// <summary>
        /// Each set sums to 1. FavorNearSmall puts 0.5 on the last band and FavorFarLarge puts it
        /// on the first, and any unlisted value falls back to equal weights.
        /// </summary>
        private (float, float, float, float) GetGradientBandWeights()
        {
            switch (GradientWeights)
            {
                case RiverGradientWeights.FavorNearSmall:
                    return (0.125f, 0.125f, 0.25f, 0.5f);

                case RiverGradientWeights.FavorFarLarge:
                    return (0.5f, 0.25f, 0.125f, 0.125f);

                case RiverGradientWeights.Equal:
                default:
                    return (0.25f, 0.25f, 0.25f, 0.25f);
            }
        }
    }
}
