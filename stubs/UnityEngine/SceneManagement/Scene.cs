// Stand-in for UnityEngine.SceneManagement's Scene: names a loaded scene; the default value (what a
// prefab's GameObject.scene gives) is not valid.
namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// A scene, known by its name.
    /// </summary>
    public struct Scene
    {
        private readonly bool Loaded;

        internal Scene(string name)
        {
            this.name = name;
            Loaded = true;
        }

        public string name { get; }

        public bool IsValid()
        {
            return Loaded;
        }
    }
}
