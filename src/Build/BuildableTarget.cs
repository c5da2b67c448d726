using UnityEngine;
using IXNOREN.General.Rendering;
using IXNOREN.Utils;

namespace IXNOREN.Build
{
	/// <summary>
	/// Holds the piece currently targeted for replacing or removing, along with its swapped
	/// material state.
	/// </summary>
	public sealed class BuildableTarget
	{
		public GameObject BuildableGo { get; set; }
		public BuildableReference BuildableReference { get; set; }
		/// <summary>
		/// Resolved again on every access, and it throws if BuildableReference is null, for example
		/// after Clear.
		/// </summary>
		public BuildableDescriptor SharedBuildableDesriptor => GameManager.Instance.Build.BuildableDescriptors.GetSharedDescriptor(BuildableReference.Entity.Id);
		public Material InvalidMaterial { get; set; }
		public Material BuildMaterial { get; set; }

		/// <summary>
		/// Buffers the original materials and sets for safekeeping while the 3d object has materials swapped out for other states.
		/// </summary>
		public MaterialBuffer MaterialBuffer { get; set; }

		/// <summary>
		/// Clear and disable this target.
		/// </summary>
		public void Clear()
		{
			OutlineRenderer.DisableOutlineOn(BuildableGo);
			BuildableGo = null;
			BuildableReference = null;
			// Original materials are restored after the references are cleared. This uses the
			// buffer object, so the cleared references are not needed.
			MaterialBuffer?.Restore();
			BuildMaterial = null;
		}
	}
}
