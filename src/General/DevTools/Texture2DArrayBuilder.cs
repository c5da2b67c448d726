/*
 * Combines the listed textures into a Texture2DArray through TextureUtils, passing
 * DisregardMipMaps along and keeping the result in TextureArray.
 */
using System.Collections.Generic;

using UnityEngine;

using IXNOREN.Utils;

namespace IXNOREN.General.DevTools
{
	public class Texture2DArrayBuilder : MonoBehaviour
	{
		public bool SaveAsset = false;
		public string AssetPath = "Assets/Resources/TextureArrays/Test";

		public List<Texture2D> Textures = new List<Texture2D>();

		public Texture2DArray TextureArray;
		public bool DisregardMipMaps = false;

		public Texture2DArray Create()
		{
			// The result is both stored and returned, so TextureArray and the return value refer
			// to the same object.
			TextureArray = TextureUtils.CreateTexture2DArray(DisregardMipMaps, Textures);
			return TextureArray;
		}
	}
}
