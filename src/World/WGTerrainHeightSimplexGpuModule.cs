/*
 * GPU simplex height module. Setup creates a material from the simplex noise shader and applies
 * the shared fbm properties to it. Generate renders one full-screen pass of that material into the
 * local heightmap as a single float channel. TearDown runs the base teardown, then destroys the
 * material.
 */
using UnityEngine;
using IXNOREN.General.Rendering;

namespace IXNOREN.World
{
	public sealed class WGTerrainHeightSimplexGpuModule : WGTerrainHeightFbmModuleBase
	{
		public override string Name => $"Heightmap (Simplex GPU)";
		
		private Material SimplexMaterial;

		public override void Setup()
		{
			base.Setup();
			
			SimplexMaterial = new Material(Shader.Find("IXNOREN/Noise/Simplex"));
			SetCommonFbmMaterialProperties(SimplexMaterial);
		}

		public override void TearDown()
		{
			base.TearDown();
			
			Object.Destroy(SimplexMaterial);
			SimplexMaterial = null;
		}

		public override void Generate()
		{
			RenderScreenQuad.Blit(SimplexMaterial, LocalHeightmap, 0, RenderTextureFormat.RFloat);
		}
	}
}
