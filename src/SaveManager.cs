/*
 * Manages three save slots, caching each slot's parsed SaveFile and building paths under the
 * persistent data folder as Saves/SlotN. Populate fills the cache at start-up and logs a corrupt
 * file instead of throwing. SaveGame takes the current slot's file from the cache, from disk, or
 * as a new instance. It then writes metadata, lets the main scene fill its section, writes the
 * JSON and raises a save event, in that order. A non-null cache entry is what marks a slot as
 * occupied.
 */
using Mono.Data.Sqlite;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Sirenix.OdinInspector;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using IXNOREN.Utils;
using IXNOREN.SaveLoad;

namespace IXNOREN
{
  public sealed class SaveManager
  {
    public const int NumSaveSlots = 3;
    public int CurrentSlot { get; set; }
    public SaveMetadata Metadata { get; private set; }
    public SaveEvents Events { get; } = new SaveEvents();
    /// <summary>
    /// Indexed by slot number; a null entry means no save is known for that slot.
    /// </summary>
    SaveFile[] SaveFiles { get; set; } = new SaveFile[NumSaveSlots];

    public void Populate()
    {
      for (var i = 0; i < NumSaveSlots; i++)
      {
        var path = GetSaveFilePath(i);

        if (File.Exists(path))
        {
          try
          {
            SaveFiles[i] = SaveFile.Load(path);
          }
          catch (Exception exception)
          {
            Logger.CatchMessage(exception,
              $"Exception encountered while deserializing saved game details in slot {i}.");
          }
        }
      }
    }

    public bool SaveGame(SaveAction saveAction)
    {
      var path = GetSaveFilePath();
      var save = SaveFiles[CurrentSlot];

      var isFirstSaveForSlot = false;

      // On a cache miss the file on disk is tried before a new one is created; SetCurrentSave then
      // caches the file and starts fresh metadata for it.
      if (save == null)
      {
        save = SaveFile.Load(path);
        if (save == null)
        {
          isFirstSaveForSlot = true;
          save = new SaveFile();
        }

        SetCurrentSave(save);
      }

      var scene = GameManager.Instance?.Scenes?.Main;

      SaveMetadata(isFirstSaveForSlot);
      SaveScene(save, scene, saveAction);
      SaveToDisk(save, path);

      Events.TriggerSaveTriggeredEvent(saveAction);

      return true;
    }

    void SaveMetadata(bool isFirstSaveForSlot)
    {
      using (new TimedSection("Metadata"))
      {
        Metadata.OnSave(isFirstSaveForSlot);
      }
    }

    bool SaveScene(SaveFile save, Scene activeScene, SaveAction saveAction)
    {
      using var profileTag = ProfilerTags.SaveManagerSaveScene.Auto();

      using (new TimedSection("BuildSaveStructure"))
      {
        // Get the active scene save data
        var sceneSection = save.GetOrCreateSceneSection(activeScene.Id);

        // Save the scene data
        activeScene.OnSave(sceneSection, CurrentSlot, activeScene.Id, saveAction);
      }

      return true;
    }

    void SaveToDisk(SaveFile save, string path)
    {
      using (new TimedSection("SaveToDisk"))
      {
        save.Save(path);
      }
    }
    
    /// <summary>
    /// Loads the save file corresponding to <see cref="CurrentSlot"/>
    /// </summary>
    public SaveFile LoadSaveFile()
    {
      // Returns null for a slot whose cache entry is empty, without touching disk. Otherwise the
      // file is read again, so the caller gets what is on disk, and the metadata is reset.
      if (SaveFiles[CurrentSlot] == null)
        return null;
      
      var save = SaveFile.Load(GetSaveFilePath());
      SetCurrentSave(save);
      return save;
    }

    void SetCurrentSave(SaveFile save)
    {
      SaveFiles[CurrentSlot] = save;
      Metadata = new SaveMetadata();
    }

    public void DeleteSave(int slot)
    {
      if (slot < 0 || slot >= NumSaveSlots)
        return;

      // GetSaveDirectory creates the folder first, so the recursive delete always has a folder to
      // remove. Clearing the cache afterwards makes IsSlotOpen report the slot as free.
      Directory.Delete(GetSaveDirectory(slot), true);
      SaveFiles[slot] = null;
    }

    public bool IsSlotOpen(int slot)
    {
      if (slot < 0 || slot >= NumSaveSlots)
        return false;

      return SaveFiles[slot] == null;
    }

    public string GetSaveDirectory() => GetSaveDirectory(CurrentSlot);

    /// <summary>
    /// Creates the folder as a side effect, so every path getter below also makes sure the slot
    /// folder exists; for slot 1 the result is the persistent data folder plus Saves/Slot1.
    /// </summary>
    public string GetSaveDirectory(int slot)
    {
      var saveDir = Path.Combine(SaveFileNames.PersistentDataPath, "Saves", $"Slot{slot}");
      Directory.CreateDirectory(saveDir);
      return saveDir;
    }
    
    public string GetSaveFilePath() => GetSaveFilePath(CurrentSlot);

    public string GetSaveFilePath(int slot)
    {
      return Path.Combine(GetSaveDirectory(slot), SaveFileNames.SaveFile);
    }

    public string GetSceneDirectory(string sceneId) => GetSceneDirectory(CurrentSlot, sceneId);

    public string GetSceneDirectory(int slot, string sceneId)
    {
      return Path.Combine(GetSaveDirectory(slot), sceneId);
    }

    public bool DoesSceneDirectoryExist(string sceneId) => DoesSceneDirectoryExist(CurrentSlot, sceneId);
    
    public bool DoesSceneDirectoryExist(int slot, string sceneId)
    {
      return Directory.Exists(GetSceneDirectory(slot, sceneId));
    }
  }
}
