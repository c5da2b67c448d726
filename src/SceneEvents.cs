
/*
 * Groups the scene lifecycle notifications: loaded, unloaded, main-scene change and load failure.
 * Each Trigger method invokes its event with the null-conditional operator, so raising an event
 * with no subscribers does nothing. Handlers run synchronously on the caller's thread, in the
 * order they subscribed.
 */
namespace IXNOREN
{
  public sealed class SceneEvents
  {
    #region SceneLoaded

    public delegate void OnSceneLoaded(string sceneId, bool isMainScene);

    public event OnSceneLoaded SceneLoadedEvent;

    public void TriggerSceneLoadedEvent(string sceneId, bool isMainScene)
    {
      SceneLoadedEvent?.Invoke(sceneId, isMainScene);
    }

    #endregion

    #region SceneUnloaded

    public delegate void OnSceneUnloaded(string sceneId, bool isMainScene);

    public event OnSceneUnloaded SceneUnloadedEvent;

    public void TriggerSceneUnloadedEvent(string sceneId, bool isMainScene)
    {
      SceneUnloadedEvent?.Invoke(sceneId, isMainScene);
    }

    #endregion

    #region SetMainScene

    public delegate void OnSetMainScene(string sceneId);

    public event OnSetMainScene SetMainSceneEvent;

    /// <summary>
    /// The scene manager raises this with the lower-cased scene id.
    /// </summary>
    public void TriggerSetMainSceneEvent(string sceneId)
    {
      SetMainSceneEvent?.Invoke(sceneId);
    }

    #endregion
    
    #region SceneLoadFailed

    public delegate void OnSceneLoadFailed(string sceneId, string reason);

    public event OnSceneLoadFailed SceneLoadFailedEvent;

    public void TriggerSceneLoadFailed(string sceneId, string reason)
    {
      SceneLoadFailedEvent?.Invoke(sceneId, reason);
    }

    #endregion
  }
}
