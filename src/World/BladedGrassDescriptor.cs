/*
 * Bladed grass settings applied on top of the shared detail-layer values: blade curve limits are
 * always written, while flower textures, sizes and tints are written only when HasFlower is set.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using IXNOREN.General.Rendering;

namespace IXNOREN.World
{
	public sealed class BladedGrassDescriptor : DetailLayerDescriptor 
	{
		/// <summary>
		/// Stored in radians and shown in degrees in the Odin inspector; the default 0.5 rad is
		/// about 28.6 degrees.
		/// </summary>
		[Unit(Units.Radian, Units.Degree)] 
		public float MaxBladeCurveAngle = 0.5f;
		
		[Unit(Units.Radian, Units.Degree)] 
		public float MaxBladeWindCurveAngle = 1.0f;


		public bool HasFlower;
		public Texture2D FlowerAlbedoMap;
		public Texture2D FlowerGrowthMap;
		public float FlowerMinGrowthValue = 0.75f;
		public float FlowerMaxSize = 0.25f;
		public float FlowerPetalLift = 0.075f;
		public Color FlowerTintDark = Color.black;
		public Color FlowerTintLight = Color.white;

		public override void Apply(Material material, Texture2D detailMap, Vector4 terrainBounds)
		{
			base.Apply(material, detailMap, terrainBounds);

			material.SetFloat(ShaderIds.MaxBladeCurveAngle, this.MaxBladeCurveAngle);
			material.SetFloat(ShaderIds.MaxBladeWindCurveAngle, this.MaxBladeWindCurveAngle);
			
			if (this.HasFlower)
			{
				material.SetTexture(ShaderIds.FlowerAlbedoMap, this.FlowerAlbedoMap);
				material.SetTexture(ShaderIds.FlowerGrowthMap, this.FlowerGrowthMap);
				// The w component is half the grass render distance, e.g. 30 for a render distance
				// of 60.
				material.SetVector(ShaderIds.FlowerDimensions, new Vector4(this.FlowerMaxSize, this.FlowerPetalLift, this.FlowerMinGrowthValue, GameOptions.Graphics.GetGrassRenderDistance() * 0.5f));
				material.SetColor(ShaderIds.FlowerTintDark, this.FlowerTintDark);
				material.SetColor(ShaderIds.FlowerTintLight, this.FlowerTintLight);
			}
			else
			{
				// Only the dimensions are zeroed here; the flower textures and tints keep whatever
				// the material already held.
				material.SetVector(ShaderIds.FlowerDimensions, Vector4.zero);
			}
		}
	}
}
