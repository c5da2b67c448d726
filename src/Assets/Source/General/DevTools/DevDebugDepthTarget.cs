/*
 * Each frame binds the depth part of RT to TextureProperty on SharedMaterial, so anything drawn
 * with that material can sample it.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace IXNOREN.Assets.Source.General.DevTools
{
    public sealed class DevDebugDepthTarget : MonoBehaviour
    {
        public RenderTexture RT;
        public Material SharedMaterial;
        public string TextureProperty = "_DepthTexture";
        private void Update()
        {
            SharedMaterial.SetTexture(TextureProperty, RT, RenderTextureSubElement.Depth);
        }
    }
}
