/*
 * Each frame, replaces the renderer's bounds center, extents or both with fixed values.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace IXNOREN.General.Behaviors
{
	public sealed class OverrideRenderBounds : MonoBehaviour
	{
		public MeshRenderer Renderer;

		public bool OverrideCenter = false;
		public Vector3 CenterOverride = Vector3.zero;

		public bool OverrideExtents = false;
		public Vector3 ExtentsOverride = Vector3.one;

		private void Update()
		{
			// Resetting first makes Renderer.bounds return the computed bounds instead of last
			// frame's override, so the parts left unchecked stay current.
			Renderer.ResetBounds();
			Bounds bounds = Renderer.bounds;
			if (OverrideCenter) bounds.center = CenterOverride;
			if (OverrideExtents) bounds.extents = ExtentsOverride;
			Renderer.bounds = bounds;
		}
	}
}
