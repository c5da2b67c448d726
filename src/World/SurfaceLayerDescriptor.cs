/*
 * A serializable pairing of a terrain texture id with a surface material type, plus a block of
 * older texture and tiling fields kept for the deprecated terrain material.
 */
using System;
using System.Collections.Generic;
using static IXNOREN.World.TerrainTextures;
using UnityEngine;
using IXNOREN.Entities;

namespace IXNOREN.World
{
	[Serializable]
	public sealed class SurfaceLayerDescriptor
	{
		/// <summary>
		/// Held as a plain string; nothing in this class checks it against the loaded texture ids.
		/// </summary>
		public string TerrainTextureId;
		public SurfaceMaterial SurfaceType;

		#region Deprecated - Use TerrainMaterialRFloat instead!

		/// <summary>
		/// Obsolete here only raises compiler warnings on use, and HideInInspector keeps the field
		/// serialized but out of the inspector.
		/// </summary>
		[Obsolete("This field is used by the deprecated TerrainMaterial. Current code should instead make use of the TerrainMaterialRFloat class.")]
		[HideInInspector]
		public Texture2D AlbedoMap;

		[Obsolete("This field is used by the deprecated TerrainMaterial. Current code should instead make use of the TerrainMaterialRFloat class.")]
		[HideInInspector]
		public Texture2D NormalMap;

		[Obsolete("This field is used by the deprecated TerrainMaterial. Current code should instead make use of the TerrainMaterialRFloat class.")]
		[HideInInspector]
		public float NormalScale = 1.0f;

		[Obsolete("This field is used by the deprecated TerrainMaterial. Current code should instead make use of the TerrainMaterialRFloat class.")]
		[HideInInspector]
		public Texture2D RoughnessMap;

		[Obsolete("This field is used by the deprecated TerrainMaterial. Current code should instead make use of the TerrainMaterialRFloat class.")]
		[HideInInspector]
		public Texture2D OcclusionMap;

		[Obsolete("This field is used by the deprecated TerrainMaterial. Current code should instead make use of the TerrainMaterialRFloat class.")]
		[HideInInspector]
		public Color SpecularColor = UnityEngine.Color.white;

		[Obsolete("This field is used by the deprecated TerrainMaterial. Current code should instead make use of the TerrainMaterialRFloat class.")]
		[HideInInspector]
		public float TilingSize = 1.0f;

		[Obsolete("This field is used by the deprecated TerrainMaterial. Current code should instead make use of the TerrainMaterialRFloat class.")]
		[HideInInspector]
		public Vector3 TilingOffset = UnityEngine.Vector3.zero;
		
		#endregion

		/// <summary>
		/// Read on each access rather than cached, so it reflects the current Editor.TextureIds
		/// list.
		/// </summary>
		private static List<string> AllTerrainTextureIds => Editor.TextureIds;
		/// <summary>
		/// True while that list is empty.
		/// </summary>
		private static bool TerrainTextureIdsNotLoaded => AllTerrainTextureIds.Count == 0;
	}

}
