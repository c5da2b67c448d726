/*
 * Represents one slot's JSON save document as a list of per-scene sections, looked up by scene id
 * regardless of case. Load returns null when the file is absent and otherwise deserializes the
 * whole file. Save writes indented JSON over the path, and the serialize and write phases each get
 * their own profiler marker.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using IXNOREN.Utils;
using IXNOREN.SaveLoad;
using System.Collections.Generic;

namespace IXNOREN
{
  public sealed class SaveFile
  {
    public List<SceneSection> Scenes;

    public SceneSection GetSceneSection(string sceneId)
    {
      if (Scenes == null) return null;
      foreach (var scene in Scenes)
      {
        if (string.Equals(scene.Id, sceneId, StringComparison.OrdinalIgnoreCase))
          return scene;
      }

      return null;
    }

    /// <summary>
    /// Creates the list on demand, so a freshly constructed SaveFile whose Scenes is null gets its
    /// first section here.
    /// </summary>
    public SceneSection GetOrCreateSceneSection(string sceneId)
    {
      var scene = GetSceneSection(sceneId);
      if (scene == null)
      {
        Scenes = Scenes ?? new List<SceneSection>();
        scene = new SceneSection { Id = sceneId };
        Scenes.Add(scene);
      }

      return scene;
    }

    public static SaveFile Load(string path)
    {
      if (!File.Exists(path))
        return null;

      return JsonConvert.DeserializeObject<SaveFile>(File.ReadAllText(path));
    }

    public void Save(string path)
    {
      var json = string.Empty;
      using (ProfilerTags.SaveManagerSaveFileSerialize.Auto())
      {
        json = JsonConvert.SerializeObject(this, Formatting.Indented);
      }

      using (ProfilerTags.SaveManagerSaveFileWrite.Auto())
      {
        File.WriteAllText(path, json);
      }
    }
  }
}
