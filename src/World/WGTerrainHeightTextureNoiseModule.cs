/*
 * Supplies the CPU fbm height module with a texture-driven noise generator. The generator is built
 * afresh on each call from the source texture, the chosen polynomial type, the inherited fbm
 * settings and the context seed.
 */
using IXNOREN.Utils;
using UnityEngine;

namespace IXNOREN.World
{
	public sealed class WGTerrainHeightTextureNoiseModule : WGTerrainHeightFbmModule
	{
		public override string Name => $"Heightmap (Texture Noise)";

		public Texture2D Texture;
        
		public TextureNoise.PolynomialType PolynomialType;
        
		protected override NoiseBase GetNoiseGenerator() {
			return new TextureNoise() { 
				Texture = Texture, 
				Polynomial = PolynomialType,
				Octaves = Octaves, 
				Frequency = Frequency, 
				Lacunarity = Lacunarity, 
				Gain = Gain,
				Seed = Context.Seed,
			};
		}
	}
}
