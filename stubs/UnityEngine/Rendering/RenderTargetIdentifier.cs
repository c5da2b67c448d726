// Stand-in for UnityEngine.Rendering's RenderTargetIdentifier: names the texture a command would render into.
using UnityEngine;

namespace UnityEngine.Rendering
{
    public struct RenderTargetIdentifier
    {
        private readonly Texture Texture;

        public RenderTargetIdentifier(Texture tex)
        {
            Texture = tex;
        }

        public static implicit operator RenderTargetIdentifier(Texture tex) => new RenderTargetIdentifier(tex);
    }
}
