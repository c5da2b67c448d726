/*
 * Renders Material onto a square RGBA32 texture of Dimensions pixels per side and saves it through
 * TextureUtils.DebugSavePng using Filename.
 */
using UnityEngine;

using IXNOREN.General.Rendering;
using IXNOREN.Utils;

namespace IXNOREN.General.Behaviors
{
	public class RenderMaterialToTexture : MonoBehaviour
	{
		public string Filename;
		public Material Material;
		public int Dimensions;

		private void Render()
		{
			Texture2D rt = RenderScreenQuad.Blit(
				material: Material,
				width: Dimensions,
				height: Dimensions,
				depth: 0,
				textureFormat: UnityEngine.TextureFormat.RGBA32,
				renderTextureFormat: RenderTextureFormat.ARGB32
			);

			TextureUtils.DebugSavePng(rt, Filename, false);
		}
	}
}
