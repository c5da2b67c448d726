/*
 * Abstract GPU height module. Setup allocates a square, single-channel float texture sized to the
 * zone heightmap, with no mipmaps. A subclass fills that texture during Generate, and Apply scales
 * and blends it into the zone's heightmap texture. TearDown destroys the texture. LocalHeightmap
 * is null before Setup and after TearDown, so Generate and Apply rely on Setup having run first.
 */
using UnityEngine;

namespace IXNOREN.World
{
    public abstract class WGTerrainHeightGpuModuleBase : WGModuleBase
    {
		/// <summary>
		/// x and y are passed to ScaleAndBlend as the low and high ends of the local height range.
		/// </summary>
		public Vector2 LocalHeightRange = new Vector2(0, 1);
        
		public ScaleMode ScaleMode = ScaleMode.Scaled;
		public Texture2D HeightScaleMap;
		public Texture2D BlendMap;
		public BlendMode BlendMode;
		public float BlendModifier;

		protected Texture2D LocalHeightmap;
		public override void Setup()
		{
			LocalHeightmap = new Texture2D(Zone.HeightMapDimensions, Zone.HeightMapDimensions, TextureFormat.RFloat, false);
		}

		public override void TearDown()
		{
			Object.Destroy(LocalHeightmap);
			LocalHeightmap = null;
		}
		
		public override void Apply()
		{
			Zone.ScaleAndBlend.Execute(
				LocalHeightmap, 
				Zone.HeightMapTexture, 
				LocalHeightRange.x, 
				LocalHeightRange.y, 
				HeightScaleMap,
				ScaleMode, 
				BlendMap, 
				BlendMode, 
				BlendModifier
			);
			if (Context.GenerateDegubOutputTextures) {
				Utils.TextureUtils.DebugSavePng(LocalHeightmap, $"Module{Context.WorldGenerator.Status.CurrentScopeIndex}_LocalHeightmap", false);
				Utils.TextureUtils.DebugSavePng(Zone.HeightMapTexture, $"Module{Context.WorldGenerator.Status.CurrentScopeIndex}_WorldHeightmap", false);
			}
		}
	}
}
