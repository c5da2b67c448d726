/*
 * Base for terrain detail layers: Apply turns the inspector values and the current graphics
 * options into material properties, and each subclass calls it first before adding its own.
 */
using UnityEngine;
using IXNOREN.General.Rendering;

namespace IXNOREN.World
{
	public abstract class DetailLayerDescriptor 
	{
		public Color BaseColor = Color.white;
		public Color TipColor = Color.white;
		public Color AlternateTipColor = Color.white;
		public float Width = 3.0f;
		public float Height = 1.0f;
		public int Density = 3;
		public Vector4 GrowthMapScale = new Vector4(0.05f, 0.05f, 0, 0);

		public Texture2D GrowthMap;
		public float MinSlope;
		public float MaxSlope = 30.0f;

		public virtual void Apply(Material material, Texture2D detailMap, Vector4 terrainBounds)
		{
			// note: controlling concept/design for the parameters sent to a given material are as follows:
			//									- vec2 dimensions; x=width, y=height, z=density, w=maxRange
			//									- vec2 slopeRange; x=min, y=max, z=?, w=?
			float minSlope = Mathf.Clamp01(this.MinSlope / 90.0f);
			// Slopes are given in degrees and mapped to 0..1 over 0–90; e.g. the default MaxSlope
			// 30 becomes 0.333, and anything above 90 clamps to 1.
			float maxSlope = Mathf.Clamp01(this.MaxSlope / 90.0f);
			// Density is scaled by the graphics density modifier and w carries the grass render
			// distance, so option changes reach the material only on the next Apply.
			var dimension = new Vector4(this.Width, this.Height, this.Density * GameOptions.Graphics.GetGrassDensityModifier(), GameOptions.Graphics.GetGrassRenderDistance());
			var slopeRange = new Vector4(minSlope, maxSlope, 0.0f, 0.0f);

			
			material.SetColor(ShaderIds.BaseColor, this.BaseColor);
			material.SetColor(ShaderIds.TipColor, this.TipColor);
			material.SetColor(ShaderIds.AltTipColor, this.AlternateTipColor);
			material.SetTexture(ShaderIds.HeightMap, this.GrowthMap);
			// SetTextureScale takes a Vector2, so only x and y of GrowthMapScale are used.
			material.SetTextureScale(ShaderIds.HeightMap, this.GrowthMapScale);
			material.SetVector(ShaderIds.Dimensions, dimension);
			material.SetTexture(ShaderIds.DetailsMap, detailMap);
			material.SetVector(ShaderIds.TerrainBounds, terrainBounds);
			material.SetVector(ShaderIds.SlopeRange, slopeRange);
		}
	}
}
