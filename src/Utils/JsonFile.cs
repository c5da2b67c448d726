/*
 * Reads JSON objects from Unity Resources text assets and writes objects as JSON text files
 * through the file system. Every load goes through TryLoadFromJson, which logs a deserialization
 * exception and returns default(T) instead of throwing. Callers must therefore check for null or
 * default themselves.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace IXNOREN.Utils
{
    public static class JsonFile
    {
        /// <summary>
        /// directory is a Resources folder path. An empty or null extension accepts every text
        /// asset found there. Results equal to null are skipped, so failed loads of reference types
        /// leave no entry.
        /// </summary>
        public static List<T> TryLoadAllFromDisk<T>(string directory, string extension = ".json", params JsonConverter[] converters)
        {
            var found = new List<T>();

            var files = Resources.LoadAll<TextAsset>(directory);
            if (files == null || files.Length == 0)
                return found;

            foreach (var file in files)
            {
                if (string.IsNullOrEmpty(extension) || file.name.EndsWith(extension))
                {
                    var o = TryLoadFromJson<T>(file.text, converters);

                    if (o != null)
                        found.Add(o);
                }
            }

            return found;
        }

        /// <summary>
        /// Logs an error and returns default(T) when no asset exists at the path.
        /// </summary>
        public static T TryLoadFromDisk<T>(string path, params JsonConverter[] converters)
        {
            T new_object = default(T);

            string json = LoadJsonFromDisk(path);
            if (json == null)
            {
                Logger.Error($"Failed to load JSON data file from '{path}'");
                return new_object;
            }

            return TryLoadFromJson<T>(json, converters);
        }

        public static T TryLoadFromJson<T>(string json, params JsonConverter[] converters)
        {
            T new_object = default(T);

            try
            {
                new_object = JsonConvert.DeserializeObject<T>(json, new JsonSerializerSettings() { Converters = converters });
            }
            catch (Exception e)
            {
                Logger.CatchMessage(e, "Exception while deserializing JSON");
            }

            return new_object;
        }

        public static string LoadJsonFromDisk(string path)
        {
            // Resources.Load takes a path without an extension, so ".json" is removed first. The
            // null-conditional yields null when no asset is found.
            return Resources.Load<TextAsset>(path.Replace(".json", ""))?.text;
        }

        public static bool WriteToDisk<T>(string path, T obj, bool overwrite = true)
        {
            // An existing file is deleted before serializing. If serialization or the write then
            // throws, the old file is already gone and false is returned.
            if (File.Exists(path))
            {
                if (overwrite)
                {
                    File.Delete(path);
                }
                else
                {
                    Logger.Warning($"File at '{path}' already exists; Aborting write operation as 'overwrite' is false.");
                    return false;
                }
            }

            try
            {
                var json = JsonConvert.SerializeObject(obj);
                File.WriteAllText(path, json);
            }
            catch (Exception e)
            {
                Logger.CatchMessage(e, "Exception while serializing object to Json file.");
                return false;
            }

            return true;
        }
    }
}
