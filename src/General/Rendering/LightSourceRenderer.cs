/*
 * Registers a light's mesh with LightSourceTexturePass and scales the object to the light's reach.
 */
namespace IXNOREN.General.Rendering
{
    using UnityEngine;
    using IXNOREN.General.Rendering.RenderFeature;

    public sealed class LightSourceRenderer : IXNORENBehaviour
    {
        public float ScaleMultiplier = 2f;

        public Light Light;

        public MeshFilter MeshFilter;

        private void Start()
        {
            this.Light = this.Light ?? this.GetComponent<Light>();
            this.MeshFilter = this.MeshFilter ?? this.GetComponent<MeshFilter>();
            LightSourceTexturePass.AddLightSource(this);

            // The uniform scale is range times multiplier: a range of 10 with the default 2 gives
            // 20 on each axis.
            var scale = this.Light.range * this.ScaleMultiplier;
            this.transform.localScale = new Vector3(scale, scale, scale);
        }
        void OnDestroy() => LightSourceTexturePass.RemoveLightSource(this);
    }
}
