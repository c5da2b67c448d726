// Stand-in for UnityEngine.Rendering's CompareFunction: depth and stencil test functions (the value
// named here as the engine's, since it is handed to shaders as a number).
namespace UnityEngine.Rendering
{
    public enum CompareFunction
    {
        Always = 8
    }
}
