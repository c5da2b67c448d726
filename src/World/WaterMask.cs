/*
 * Adds this object to the water mask pass while the primary camera is within the detail mask
 * range, rechecked in unthrottled FixedUpdate calls. It removes the object when it leaves that
 * range or is disabled or destroyed, and IsTracked pairs each add with one removal.
 */
using UnityEngine;
using IXNOREN.General.Rendering;
using RenderFeature = IXNOREN.General.Rendering.RenderFeature;
using IXNOREN.Utils;

namespace IXNOREN.World
{
	public sealed class WaterMask : IXNORENBehaviour
    {
        public MeshFilter MeshFilter;
        private bool IsTracked;

        private void Start()
        {
            // An assigned MeshFilter is kept, and without any MeshFilter FixedUpdate does nothing.
            MeshFilter = MeshFilter ?? GetComponent<MeshFilter>();
        }

        private void FixedUpdate()
        {
            if (IsThrottled() || MeshFilter == null)
            {
                return;
            }

            float distanceToCamera = Vector3.Distance(CameraUtils.GetPrimaryCamera().transform.position, gameObject.transform.position);
            bool inRange = distanceToCamera <= RenderFeature.DetailMaskPass.MaskRange;

            if (!IsTracked & inRange)
            {
                RenderFeature.WaterMaskPass.AddWaterMask(this);
                IsTracked = true;
            }
            else if (IsTracked && !inRange)
            {
                RenderFeature.WaterMaskPass.RemoveWaterMask(this);
                IsTracked = false;
            }
        }

        private void OnDestroy()
        {
            if (IsTracked)
            {
                RenderFeature.WaterMaskPass.RemoveWaterMask(this);
                IsTracked = false;
            }
        }

        private void OnDisable()
        {
            if (IsTracked)
            {
                RenderFeature.WaterMaskPass.RemoveWaterMask(this);
                IsTracked = false;
            }
        }
    }
}
