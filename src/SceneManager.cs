using Newtonsoft.Json;
using Sirenix.OdinInspector;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;
using UnityEngine.SceneManagement;
using IXNOREN.Utils;
using Logger = IXNOREN.Logger;
using Object = UnityEngine.Object;
using UnityEngine;

namespace IXNOREN
{
  public sealed class SceneManager : IXNORENBehaviour, ISystemManager
  {
    public SceneEvents Events { get; } = new SceneEvents();

    public SceneDictionary SceneDictionary { get; } = new();

    /// <summary>
    /// Stays false until the dictionary has loaded and mapped its prefabs.
    /// </summary>
    public bool IsReady => SceneDictionary?.Ready ?? false;

    public Scene Main { get; private set; }
    public string MainId { get; private set; }

    /// <summary>
    /// Keys are lower-case scene ids.
    /// </summary>
    Dictionary<string, Scene> Scenes = new Dictionary<string, Scene>();

    string ProcessingScene { get; set; }

    public enum SceneManagerState
    {
      Idle,
      LoadingScene,
      GeneratingScene,
      UnloadingScene
    }
    
    /// <summary>
    /// System Initialization
    /// </summary>
    public bool Initialize()
    {
      return SceneDictionary.Populate();
    }

    public void PostInitialize() { }

    public bool Shutdown()
    {
      SceneDictionary.UnloadAll();
      return true;
    }

    // Update is called once per frame
    public void Update()
    {
      // When assets have been loaded, perform necessary setup to properly index them for quick access
      if (SceneDictionary.Status == ResourceMapStatus.LoadingComplete)
        SceneDictionary.AssignMappings();
    }

    /// <summary>
    /// Find a loaded scene by id. Returns null if it doesn't exist.
    /// </summary>
    public Scene GetScene(string sceneId)
    {
      // Lookup ignores case, and a null or empty id returns null.
      var key = sceneId?.ToLower();
      if (string.IsNullOrEmpty(key))
        return null;

      if (Scenes.TryGetValue(key, out var current))
        return current;

      return null;
    }

    /// <summary>
    /// This function allows a caller to designate a scene ID to find, running a load process when the id
    /// is not already found.
    /// </summary>
    /// <param name="sceneId">The ID of the scene to retrieve, and load, if not already loaded</param>
    /// <returns>A valid scene object, or null if we couldn't load the scene</returns>
    public Scene GetOrCreateScene(string sceneId)
    {
      var key = sceneId?.ToLower();
      if (string.IsNullOrEmpty(key))
        return null;

      if (!Scenes.TryGetValue(key, out var current))
        current = CreateScene(sceneId);

      return current;
    }

    /// <summary>
    /// The instance is registered under its lower-case key only after its Scene component is found,
    /// and the copy is destroyed otherwise.
    /// </summary>
    Scene CreateScene(string sceneId)
    {
      var key = sceneId.ToLower();

      var prefab = SceneDictionary.GetPrefab(key);
      if (prefab == null)
      {
        Logger.Error($"Failed to load scene '{sceneId}': no scene prefab found.");
        return null;
      }

      // Instantiate the prefab locally
      var componentObject = Object.Instantiate(prefab);

      // Attempt to fetch the script component we expect
      var scene = componentObject?.GetComponent<Scene>();
      if (scene == null)
      {
        Logger.Error($"Failed to load scene '{sceneId}': scene prefab missing Scene component.");

        // Destroy the local instance
        Object.Destroy(componentObject);

        return null;
      }

      Scenes[key] = scene;
      return scene;
    }

    public bool UnloadScene(string sceneId)
    {
      return false;
    }

    public bool SetMainScene(string sceneId)
    {
      return SetMainScene(GetScene(sceneId));
    }

    /// <summary>
    /// Sets the flag on every loaded scene so exactly one is main; the event carries the id in
    /// lower case.
    /// </summary>
    public bool SetMainScene(Scene mainScene)
    {
      if (mainScene == null)
        return false;

      Main = mainScene;
      MainId = mainScene.Id;

      // Flip IsMainScene state to all scenes
      foreach (var scene in Scenes.Values)
      {
        scene.SetIsMainScene(scene == mainScene);
      }

      Events.TriggerSetMainSceneEvent(mainScene.Id.ToLower());

      return true;
    }
  }
}
