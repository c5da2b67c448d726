/*
 * Supplies the CPU fbm height module with a new simplex noise generator, built on each call from
 * the inherited fbm settings and the context seed.
 */
using IXNOREN.Utils;
using UnityEngine;

namespace IXNOREN.World
{
	public sealed class WGTerrainHeightSimplexModule : WGTerrainHeightFbmModule
	{
		public override string Name => $"Heightmap (Simplex)";
		
		protected override NoiseBase GetNoiseGenerator() {
			return new SimplexNoise() { 
				Octaves = Octaves, 
				Frequency = Frequency, 
				Lacunarity = Lacunarity, 
				Gain = Gain,
				Seed = Context.Seed,
			};
		}
	}
}
