/*
 * Smooths the zone heightmap texture on the GPU in place. Generate binds the current texture and
 * the edge and blur settings to an instantiated copy of the smoothing material, renders it back
 * into the same texture, and can save a debug image. Apply does nothing because Generate has
 * already written the result to the zone texture.
 */
using UnityEngine;
using IXNOREN.General.Rendering;
using IXNOREN.Utils;

namespace IXNOREN.World
{
	public sealed class WGTerrainHeightSmoothingGpuModule : WGModuleBase
	{
		public override string Name => "Smooth Heightmap (GPU)";
		/// <summary>
		/// Static, so every instance shares one material: each Setup replaces the reference and
		/// each TearDown destroys whichever material is current.
		/// </summary>
		private static Material SmoothingMaterial;
		public float BlurStepModifier = 3;
        
		public float EdgeStepModifier = 1;
		public Vector2 EdgeGradient  = new Vector2(0.2f, 0.25f);
		public float EdgeStrength = 1;

		public override void Setup()
		{
			SmoothingMaterial = Object.Instantiate(Resources.Load<Material>("Materials/Effects/Smooth"));
		}

		public override void TearDown()
		{
			Object.Destroy(SmoothingMaterial);
		}

		public override void Generate()
		{
			SmoothingMaterial.SetTexture(ShaderIds.MainTex, Zone.HeightMapTexture);
		
			SmoothingMaterial.SetFloat(ShaderIds.EdgeStrength, EdgeStrength);
			// EdgeGradient.x becomes the shader's edge start and EdgeGradient.y its edge stop.
			SmoothingMaterial.SetFloat(ShaderIds.EdgeStart, EdgeGradient.x);
			SmoothingMaterial.SetFloat(ShaderIds.EdgeStop, EdgeGradient.y);
		
			SmoothingMaterial.SetFloat(ShaderIds.EdgeStepModifier, EdgeStepModifier);
			SmoothingMaterial.SetFloat(ShaderIds.BlurStepModifier, BlurStepModifier);
			
			RenderScreenQuad.Blit(SmoothingMaterial, Zone.HeightMapTexture, 0, RenderTextureFormat.RFloat);
			
			if (Context.GenerateDegubOutputTextures) {
				Utils.TextureUtils.DebugSavePng(Zone.HeightMapTexture, $"Module{Context.WorldGenerator.Status.CurrentScopeIndex}_SmoothedHeightmap", false);
			}
		}

		public override void Apply()
		{
			
		}
	}
}
