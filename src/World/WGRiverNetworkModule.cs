/*
 * Builds the zone's river network in Generate. It passes a height sampler that reads either the
 * CPU heightmap array or the GPU heightmap texture, as HeightSource selects. The other lifecycle
 * hooks have empty bodies.
 */
using UnityEngine;

using IXNOREN.Utils;

namespace IXNOREN.World
{
    public sealed class WGRiverNetworkModule : WGModuleBase
    {
        public enum SampleTarget
        {
            CpuHeightmap,
            GpuHeightmap
        }

        public int Dimensions = 512;
        public int NodeDensity = 512;
        public float WaterLevel = 0.1f;

        public int MaxRivers = 150;
        public int MaxBranches = 3;
        public int NodesBetweenBranches = 5;
        public int MaxDepth = 300;
        public SampleTarget HeightSource;
        
        public override string Name => "River Network";

        public override void Setup()
        {
        }

        public override void Generate()
        {
            // The network is created before the switch, so a HeightSource value matching neither
            // case leaves a network that was never generated.
            Zone.RiverNetwork = new RiverNetwork(Systems.Random, Systems.Threads, Dimensions, NodeDensity, WaterLevel, MaxBranches, NodesBetweenBranches, MaxDepth);
            switch (HeightSource)
            {
                case SampleTarget.CpuHeightmap:
                    Zone.RiverNetwork.Generate(MaxRivers, SampleCpuHeightmap);
                    break;
                case SampleTarget.GpuHeightmap:
                    Zone.RiverNetwork.Generate(MaxRivers, SampleGpuHeightmap);
                    break;
            }
        }

        private float SampleCpuHeightmap(float x, float z)
        {
            // Positions are divided by Dimensions and clamped to 0..1 before sampling. With
            // Dimensions 512, x = 256 gives 0.5, and x = 600 clamps to 1, the far edge.
            float zoneX = Mathf.Clamp01(x / Dimensions);
            float zoneZ = Mathf.Clamp01(z / Dimensions);
            return Interpolation.SampleBilinear(Zone.HeightMap, zoneX, zoneZ);
        }

        private float SampleGpuHeightmap(float x, float z)
        {
            float zoneX = Mathf.Clamp01(x / Dimensions);
            float zoneZ = Mathf.Clamp01(z / Dimensions);
            var pixel = Zone.HeightMapTexture.GetPixelBilinear(zoneX, zoneZ);
            // Only the red channel carries the height.
            return pixel.r;
        }

        public override void Apply()
        {
            
        }

        public override void TearDown()
        {
            
        }
    }
}
