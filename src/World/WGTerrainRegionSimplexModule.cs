/*
 * Region noise module that samples simplex noise set up in PrepareNoise from its fields, passing
 * Persistence as Gain and Scale as Lacunarity. It declares itself thread-safe to the base class.
 */
using UnityEngine;

namespace IXNOREN.World
{
    public sealed class WGTerrainRegionSimplexModule : WGTerrainRegionNoiseModuleBase
    {
        private IXNOREN.Utils.SimplexNoise Simplex;

        public int Octaves = 2;
        public float Frequency = 0.05f;
        public float Scale = 2f;
        public float Persistence = 0.5f;

        public override string Name => "Simplex Region";

        protected override bool ThreadSafe => true;

        protected override void PrepareNoise(int startX, int endX, int startY, int endY, int startZ, int endZ)
        {
            Simplex = new IXNOREN.Utils.SimplexNoise
            {
                Octaves = Octaves,
                Frequency = Frequency,
                Gain = Persistence,
                Lacunarity = Scale,
            };
        }

        protected override float SampleNoise(float x, float y, float z)
        {
            // The y coordinate is ignored, so the noise varies only over X and Z, and Context.Seed
            // is passed with every sample.
            return Simplex.GetValue(x, z, Context.Seed);
        }
    }
}
