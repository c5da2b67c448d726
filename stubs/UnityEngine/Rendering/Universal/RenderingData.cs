// Stand-in for URP's RenderingData: what a render pass is given about the current render.
namespace UnityEngine.Rendering.Universal
{
    /// <summary>
    /// The data of one camera's render; nothing renders here, so only what a host fills in.
    /// </summary>
    public struct RenderingData
    {
        public CameraData cameraData;
    }
}
