// Stand-in for UnityEngine.Rendering's AmbientMode: where the ambient light would come from.
namespace UnityEngine.Rendering
{
    public enum AmbientMode
    {
        Skybox = 0,
        Flat = 3
    }
}
