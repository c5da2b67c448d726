// Stand-in for UnityEngine's Resources: loads the game's files under src/Resources/, copied to the
// program's output folder (AppContext.BaseDirectory/Resources). Load("Text/DatabaseSetup") finds
// Resources/Text/DatabaseSetup.<any extension>, read as AssetFiles reads each kind of file (a prefab,
// a material, an image as a Texture2D, any other file as a TextAsset). Assets the host registered
// with EngineLoop.RegisterResource come first. A path with nothing there, or not of the asked type,
// gives null. Each file loads once.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Loads assets from the Resources folder by path.
    /// </summary>
    public static class Resources
    {
        private static readonly Dictionary<string, Object> Registered = new Dictionary<string, Object>();

        private static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            path = Normalize(path);
            if (Registered.TryGetValue(path, out Object registered) && registered != null && systemTypeInstance.IsInstanceOfType(registered))
            {
                return registered;
            }
            string directory = Path.Combine(Root, Path.GetDirectoryName(path) ?? string.Empty);
            if (!Directory.Exists(directory))
            {
                return null;
            }
            string fileName = Path.GetFileName(path);
            foreach (string file in Directory.GetFiles(directory))
            {
                if (Path.GetFileNameWithoutExtension(file) != fileName)
                {
                    continue;
                }
                Object asset = LoadFile(file);
                if (asset != null && systemTypeInstance.IsInstanceOfType(asset))
                {
                    return asset;
                }
            }
            return null;
        }

        /// <summary>
        /// Every asset of type T in the folder at path and below it, or the file at path.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            path = Normalize(path);
            var result = new List<T>();
            foreach (KeyValuePair<string, Object> entry in Registered)
            {
                if ((path.Length == 0 || entry.Key == path || entry.Key.StartsWith(path + "/")) && entry.Value is T asset && asset != null)
                {
                    result.Add(asset);
                }
            }
            string directory = Path.Combine(Root, path);
            if (Directory.Exists(directory))
            {
                string[] files = Directory.GetFiles(directory, "*", SearchOption.AllDirectories);
                Array.Sort(files, StringComparer.Ordinal);
                foreach (string file in files)
                {
                    if (LoadFile(file) is T asset)
                    {
                        result.Add(asset);
                    }
                }
            }
            else if (Load(path, typeof(T)) is T single)
            {
                result.Add(single);
            }
            return result.ToArray();
        }

        internal static void Register(string path, Object asset)
        {
            Registered[Normalize(path)] = asset;
        }

        internal static void ClearRegistered()
        {
            Registered.Clear();
        }

        private static string Normalize(string path)
        {
            return (path ?? string.Empty).Replace('\\', '/').Trim('/');
        }

        private static Object LoadFile(string file)
        {
            return AssetFiles.LoadFile(file);
        }
    }
}
