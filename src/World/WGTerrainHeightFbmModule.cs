/*
 * Abstract heightmap step that fills the local heightmap from a NoiseEngine wrapping whatever
 * generator a subclass returns from GetNoiseGenerator. It samples the unit square at
 * HeightMapDimensions resolution on the game's thread system and writes every result with
 * SetLocal.
 */
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.World
{
    public abstract class WGTerrainHeightFbmModule : WGTerrainHeightModuleBase
    {
        public int Octaves = 4;

        public float Frequency = 0.001f;

        public float Lacunarity = 2f;

        public float Gain = 0.5f;

        public override string Name => "Heightmap (FBM)";

        public override void Generate()
        {
            NoiseEngine noise = new NoiseEngine(GetNoiseGenerator());

            float[,] result = noise.Generate(GameManager.Instance.Threads, Context.TerrainsPerDimension, 0f, 0f, 1f, 1f, Zone.HeightMapDimensions);
            for (int z = 0; z < Zone.HeightMapDimensions; z++)
            {
                for (int x = 0; x < Zone.HeightMapDimensions; x++)
                {
                    SetLocal(x, z, result[x, z]);
                }
            }
        }

        protected abstract NoiseBase GetNoiseGenerator();
    }
}
