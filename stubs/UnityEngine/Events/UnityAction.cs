// Stand-in for UnityEngine.Events' UnityAction delegates (here the two-argument one that
// SceneManager.sceneLoaded takes).
namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

