// Stand-in for UnityEngine.SceneManagement's LoadSceneMode.
namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// How a scene load treats the loaded scenes; here a load always replaces them.
    /// </summary>
    public enum LoadSceneMode
    {
        Single = 0
    }
}
