// Stand-in for UnityEngine.SceneManagement's SceneManager. There are no scene files here: loading a
// scene by name, at the start of the next frame as in Unity, destroys every GameObject not kept by
// DontDestroyOnLoad, makes the named scene the active one and raises sceneLoaded, where the host
// (the start) builds the scene's contents.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Loads scenes by name and tells when one is loaded and which one is active.
    /// </summary>
    public static class SceneManager
    {
        private static Scene ActiveScene = new Scene(string.Empty);
        private static string PendingScene;

        /// <summary>
        /// Raised once a scene has been loaded.
        /// </summary>
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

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
            sceneLoaded?.Invoke(ActiveScene, LoadSceneMode.Single);
        }

        internal static void Reset()
        {
            PendingScene = null;
            sceneLoaded = null;
            ActiveScene = new Scene(string.Empty);
        }
    }
}
