/*
 * Makes a copy of Texture with its transparent edges padded by Padding and stores it in Padded.
 */
using UnityEngine;

using IXNOREN.Utils;

namespace IXNOREN.General.DevTools
{
	public sealed class TextureEdgePadding : MonoBehaviour
	{
		public Texture2D Texture;
		public Texture2D Padded;

		public int Padding = -1;

		private void PadEdges()
		{
			if (Texture == null) return;

			if (Padded != null)
			{
				// The previous result is destroyed first, so repeated runs don't keep old textures
				// alive.
				DestroyImmediate(Padded);
			}

			Padded = Texture.PadTransparentEdges(Padding);
		}
	}
}
