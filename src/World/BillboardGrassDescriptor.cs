/*
 * Billboard grass settings: the shared detail-layer values are applied first, then the billboard
 * albedo texture and the bend values are written into the same material.
 */
using UnityEngine;
using IXNOREN.General.Rendering;

namespace IXNOREN.World
{
	public sealed class BillboardGrassDescriptor : DetailLayerDescriptor
	{
		public Texture2D AlbedoMap;
		
		public float MinPerspectiveBend = 0.1f;
		public float MaxPerspectiveBend = 0.35f;

		public float AdditiveWindHighlight = 0.1f;
		
		public override void Apply(Material material, Texture2D detailMap, Vector4 terrainBounds)
		{
			base.Apply(material, detailMap, terrainBounds);

			material.SetTexture(ShaderIds.AlbedoMap, this.AlbedoMap);
			// Packed as x = minimum bend, y = maximum bend, z = wind highlight, with w left at
			// zero.
			material.SetVector(ShaderIds.BendProperties, new Vector4(this.MinPerspectiveBend, this.MaxPerspectiveBend, this.AdditiveWindHighlight, 0.0f));
		}
	}
}
