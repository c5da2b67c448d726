using System;
using System.IO;
using UnityEngine;

namespace IXNOREN.Utils
{
    /// <summary>
    /// Lets game code, which cannot reference the editor, hand work to it: Events carries asset
    /// save requests to an editor-side listener, and SaveEditorData/ReadEditorData keep small
    /// text files of editor data under the EditorData folder of Application.persistentDataPath.
    /// </summary>
    public sealed class EditorBridge
    {
        private const string EditorDataFolder = "EditorData";

        public static EditorBridge Get { get; } = new EditorBridge();

        public EditorBridgeEvents Events { get; } = new EditorBridgeEvents();

        private EditorBridge()
        {
        }

        /// <summary>
        /// Writes data to the named file, replacing it; a failure is logged.
        /// </summary>
        public static void SaveEditorData(string data, string fileName)
        {
            try
            {
                string path = GetEditorDataPath(fileName);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, data);
            }
            catch (Exception e)
            {
                Logger.CatchMessage(e, $"Caught exception while saving Editor Data file '{fileName}'.");
            }
        }

        /// <summary>
        /// Reads the named file; false, with data null, when it does not exist or cannot be read.
        /// </summary>
        public static bool ReadEditorData(string fileName, out string data)
        {
            data = null;
            string path = GetEditorDataPath(fileName);

            if (!File.Exists(path))
            {
                return false;
            }

            try
            {
                data = File.ReadAllText(path);
                return true;
            }
            catch (Exception e)
            {
                Logger.CatchMessage(e, $"Caught exception while reading Editor Data file '{fileName}'.");
                return false;
            }
        }

        private static string GetEditorDataPath(string fileName)
        {
            return Path.Combine(Application.persistentDataPath, EditorDataFolder, fileName);
        }
    }
}
