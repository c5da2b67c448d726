// Stand-in for UnityEngine.SceneManagement's SceneManager. There are no scene files here: loading a
// scene by name, at the start of the next frame as in Unity, destroys every GameObject not kept by
// DontDestroyOnLoad and makes the named scene the active one.

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Loads scenes by name and tells which one is active.
    /// </summary>
    public static class SceneManager
    {
        private static Scene ActiveScene = new Scene(string.Empty);
        private static string PendingScene;

        public static Scene GetActiveScene()
        {
            return ActiveScene;
        }

        /// <summary>
        /// Loads the scene at the start of the next frame.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            PendingScene = sceneName;
        }

        /// <summary>
        /// Called by the frame loop at the start of a frame: carries out a requested load.
        /// </summary>
        internal static void LoadPendingScene()
        {
            if (PendingScene == null)
            {
                return;
            }
            string sceneName = PendingScene;
            PendingScene = null;
            foreach (GameObject gameObject in GameObject.SceneObjects.ToArray())
            {
                if (gameObject != null && gameObject.transform.parent == null && !gameObject.KeepOnLoad && !gameObject.IsPrefabRoot)
                {
                    Object.DestroyNow(gameObject);
                }
            }
            ActiveScene = new Scene(sceneName);
        }

        internal static void Reset()
        {
            PendingScene = null;
            ActiveScene = new Scene(string.Empty);
        }
    }
}
