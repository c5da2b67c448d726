// Stand-in for UnityEngine.Rendering's CommandBuffer: takes the commands given and runs none of them
// (nothing executes a command buffer here).
using System;
using UnityEngine;

namespace UnityEngine.Rendering
{
    public class CommandBuffer : IDisposable
    {
        /// <summary>A blit that would draw source into dest through mat (or a plain copy without one).</summary>
        public void Blit(Texture source, RenderTargetIdentifier dest)
        {
        }

        public void Blit(Texture source, RenderTargetIdentifier dest, Material mat)
        {
        }

        public void SetRenderTarget(RenderTargetIdentifier rt)
        {
        }

        public void ClearRenderTarget(bool clearDepth, bool clearColor, Color backgroundColor, float depth = 1f)
        {
        }

        public void Dispose()
        {
        }
    }
}
