using UnityEngine;
using IXNOREN.General.Rendering;
using RenderFeature = IXNOREN.General.Rendering.RenderFeature;
using IXNOREN.Utils;

namespace IXNOREN.Entities
{
    /// <summary>
    /// A single particle meant to be consumed by the water trail render pass.
    /// </summary>
    public class WaterTrail : IXNORENBehaviour
    {
        public Mesh TrailParticleMesh;
        public float MinScale;
        public float MaxScale;
        public float Lifetime;

        /// <summary>
        /// The time of spawn; Age01 is measured from it.
        /// </summary>
        private float Dob;
        public float Age01;

        private void Start()
        {
            Dob = Time.time;
            // Registered with the render pass for as long as this exists; OnDestroy removes it.
            RenderFeature.WaterTrailPass.AddWaterTrail(this);
        }

        private void OnDestroy()
        {
            RenderFeature.WaterTrailPass.RemoveWaterTrail(this);
        }

        private void Update()
        {
            // A Lifetime of zero divides by zero.
            Age01 = Mathf.Clamp01((Time.time - Dob) / Lifetime);
            if (MathUtils.IsOne(Age01, 0.0001f))
            {
                // Destroy takes effect after this frame, so the scale below is still set once
                // more.
                Destroy(gameObject); // destroy when age reaches 1
            }

            // Grow in size as he ages
            float scale = Mathf.Lerp(MinScale, MaxScale, Age01);
            gameObject.transform.localScale = new Vector3(scale, 1f, scale);
        }
    }
}
