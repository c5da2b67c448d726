// Stand-in for UnityEngine.Rendering's RenderTargetIdentifier: names the texture a command would
// render into; no command runs here, so nothing reads it.
using UnityEngine;

namespace UnityEngine.Rendering
{
    public struct RenderTargetIdentifier
    {
        public static implicit operator RenderTargetIdentifier(Texture tex) => new RenderTargetIdentifier();
    }
}
