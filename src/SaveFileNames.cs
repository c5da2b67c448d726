/*
 * Central save file names, with the platform's persistent data folder read once when the class is
 * first used.
 */
using Newtonsoft.Json;
using UnityEngine;
using IXNOREN.Utils;
using IXNOREN.SaveLoad;

namespace IXNOREN
{
  public static class SaveFileNames
  {
    public static readonly string PersistentDataPath = Application.persistentDataPath;

    // Disk based serialization saved as json
    public const string SaveFile = "IXNOREN.save";

    public const string ArdaFile = "Arda.save";
  }
}
