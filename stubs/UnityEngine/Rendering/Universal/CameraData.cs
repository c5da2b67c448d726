// Stand-in for URP's CameraData: the camera being rendered.
namespace UnityEngine.Rendering.Universal
{
    /// <summary>
    /// The camera a render is for.
    /// </summary>
    public struct CameraData
    {
        public Camera camera;
    }
}
