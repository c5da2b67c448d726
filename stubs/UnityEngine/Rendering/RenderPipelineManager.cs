// Stand-in for UnityEngine.Rendering's RenderPipelineManager: the camera rendering events. No camera renders here,
// so nothing raises them.
using System;
using UnityEngine;

namespace UnityEngine.Rendering
{
    public static class RenderPipelineManager
    {
        public static event Action<ScriptableRenderContext, Camera> beginCameraRendering;
        public static event Action<ScriptableRenderContext, Camera> endCameraRendering;
    }
}
