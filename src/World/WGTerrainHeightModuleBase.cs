/*
 * CPU counterpart of the GPU height base. Setup allocates a square float array sized to the zone
 * heightmap. Subclasses fill it through SetLocal, SetLocalAll or CopyWorldToLocalHeightmap, and
 * Apply scales and blends it into Zone.HeightMap on the thread system. TearDown leaves the array
 * in place, so its contents persist until the next Setup replaces it.
 */
using UnityEngine;

namespace IXNOREN.World
{
    public abstract class WGTerrainHeightModuleBase : WGModuleBase
	{
		public Vector2 LocalHeightRange = new Vector2(0, 1);
        
		public ScaleMode ScaleMode = ScaleMode.Scaled;
		public Texture2D HeightScaleMap;
		public Texture2D BlendMap;
		public BlendMode BlendMode;
		public float BlendModifier;

		protected float[,] LocalHeightmap;
		public override void Setup()
		{
			LocalHeightmap = new float[Zone.HeightMapDimensions, Zone.HeightMapDimensions];
		}

		public override void TearDown()
		{
			
		}
		
		public override void Apply()
		{
			// Lets Apply do nothing if Setup has not yet allocated the local array.
			if (LocalHeightmap == null) {
				return;
			}
			
			Zone.ScaleAndBlend.Execute(
				LocalHeightmap, 
				Zone.HeightMap, 
				LocalHeightRange.x, 
				LocalHeightRange.y, 
				HeightScaleMap,
				ScaleMode, 
				BlendMap, 
				BlendMode, 
				BlendModifier, 
				Systems.Threads
			);

			GenerateDebugOutput(Zone.HeightMap);
		}

		protected void CopyWorldToLocalHeightmap()
		{
			System.Buffer.BlockCopy(
				Zone.HeightMap, 
				0,
				LocalHeightmap,
				0,
				sizeof(float) * Zone.ZoneDimensions * Zone.ZoneDimensions
			);
		}

		public void SetLocal(int x, int y, float value)
		{
			LocalHeightmap[x, y] = value;
		}

		protected void SetLocalAll(float[,] data)
		{
			// Buffer.BlockCopy counts bytes, hence sizeof(float) times the cell count: a dimension
			// of 257 copies 257 * 257 * 4 = 264196 bytes. data must hold at least that many floats
			// or BlockCopy throws.
			System.Buffer.BlockCopy(
				data,
				0,
				LocalHeightmap,
				0,
				sizeof(float) * Zone.HeightMapDimensions * Zone.HeightMapDimensions
			);
		}
		
		protected float GetLocal(int x, int y) => LocalHeightmap[x, y];
		
		private void GenerateDebugOutput(float[,] finalHeightmap)
		{
			if (!Context.GenerateDegubOutputTextures) {
				return;
			}
			
			// The scope index in the file name keeps each module's debug images apart.
			Utils.TextureUtils.DebugSaveHeightmapToPng(LocalHeightmap, $"Module{Context.WorldGenerator.Status.CurrentScopeIndex}_TerrainHeight_LocalHeightmap");
			Utils.TextureUtils.DebugSaveHeightmapToPng(finalHeightmap, $"Module{Context.WorldGenerator.Status.CurrentScopeIndex}_TerrainHeight_FinalHeightmap");
		}
	}
}
