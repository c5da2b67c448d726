// Stand-in for UnityEngine.SceneManagement's Scene: names the scene loaded last.
namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// A scene, known by its name.
    /// </summary>
    public struct Scene
    {
        internal Scene(string name)
        {
            this.name = name;
        }

        public string name { get; }
    }
}
