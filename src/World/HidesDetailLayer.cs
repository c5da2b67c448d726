/*
 * Registers this object as a detail blocker with DetailMaskPass while the primary camera is within
 * MaskRange, and unregisters it when the camera leaves or the object is destroyed.
 */
using UnityEngine;
using IXNOREN.General.Rendering.RenderFeature;
using IXNOREN.Utils;

namespace IXNOREN.World
{
	public sealed class HidesDetailLayer : IXNORENBehaviour
	{
		public MeshFilter MeshFilter;

		/// <summary>
		/// Records registration so each add and each remove is made once per range change rather
		/// than every tick.
		/// </summary>
		private bool IsTracked;
		
		private void Start()
		{
			this.MeshFilter = this.MeshFilter ?? this.GetComponent<MeshFilter>();
		}
		
		private void FixedUpdate()
		{
			if (this.IsThrottled())
				return;
			
			if (this.MeshFilter == null)
				return;

			var camera = CameraUtils.GetPrimaryCamera().transform;
			var isClose = Vector3.Distance(camera.position, this.gameObject.transform.position) <= DetailMaskPass.MaskRange;

			if (!this.IsTracked & isClose)
			{
				DetailMaskPass.AddDetailBlocker(this);
				this.IsTracked = true;
			}
			else if (this.IsTracked && !isClose)
			{
				DetailMaskPass.RemoveDetailBlocker(this);
				this.IsTracked = false;
			}
		}

		private void OnDestroy()
		{
			if (this.IsTracked)
				DetailMaskPass.RemoveDetailBlocker(this);
		}
	}
}
