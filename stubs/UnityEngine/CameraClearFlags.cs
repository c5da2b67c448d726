// Stand-in for UnityEngine's CameraClearFlags: what a camera clears before it draws (it draws nothing here).
namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2
    }
}
