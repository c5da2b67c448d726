// Stand-in for UnityEngine.SceneManagement's Scene: names a loaded scene and gives its root objects;
// the default value (what a prefab's GameObject.scene gives) is not valid.
using System.Linq;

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

        /// <summary>
        /// The root GameObjects of the scene (those kept by DontDestroyOnLoad among them), in creation order.
        /// </summary>
        public GameObject[] GetRootGameObjects()
        {
            return GameObject.SceneObjects.Where(gameObject => gameObject.transform.parent == null && !gameObject.IsPrefabRoot).ToArray();
        }
    }
}
