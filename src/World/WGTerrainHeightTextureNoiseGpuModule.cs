/*
 * GPU height module that fills the local heightmap texture by rendering a texture-based noise
 * material over a full-screen quad. Setup instantiates the material and copies the public field
 * values into it once. Later changes to these fields therefore take effect only after the next
 * Setup. TearDown runs the base teardown, then destroys the material.
 */
using UnityEngine;
using IXNOREN.General.Rendering;

namespace IXNOREN.World
{
	public sealed class WGTerrainHeightTextureNoiseGpuModule : WGTerrainHeightGpuModuleBase
	{
		public override string Name => $"Heightmap (Texture Noise GPU)";

		public Texture2D Texture;

		public float Octaves = 4;
		public float Frequency = 0.5f;
		public float Lacunarity = 2f;
		public float Gain = 0.5f;
		public float UVScale = 10.0f;

		private Material NoiseMaterial;
		
		public override void Setup()
		{
			base.Setup();
			
			NoiseMaterial = Object.Instantiate(Resources.Load<Material>("Materials/ScreenQuads/ScreenQuadTextureNoise"));
			NoiseMaterial.SetTexture("Texture", Texture);
			NoiseMaterial.SetFloat("Octaves", Octaves);
			NoiseMaterial.SetFloat("Frequency", Frequency);
			// Lacunarity feeds the shader's Scale property and Gain feeds its Persistence
			// property.
			NoiseMaterial.SetFloat("Scale", Lacunarity);
			NoiseMaterial.SetFloat("Persistence", Gain);
			NoiseMaterial.SetVector("UVScale", new Vector2(UVScale, UVScale));
		}

		public override void TearDown()
		{
			base.TearDown();

			Object.Destroy(NoiseMaterial);
			
			NoiseMaterial = null;
		}

		public override void Generate()
		{
			// Unlike the simplex GPU module, this pass renders in a four-channel float format.
			RenderScreenQuad.Blit(NoiseMaterial, LocalHeightmap, 0, RenderTextureFormat.ARGBFloat);
		}
	}
}
