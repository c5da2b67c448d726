// Stand-in for UnityEngine's Application: isPlaying (true while the frame loop runs), Quit (ends
// the loop at the end of the frame) and persistentDataPath, a real writable folder: the environment
// variable IXNOREN_DATA_PATH when set, otherwise IXNOREN under the user's local data folder.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Access to the running application's state and folders.
    /// </summary>
    public static class Application
    {
        private const string DataPathVariable = "IXNOREN_DATA_PATH";

        public static bool isPlaying => EngineLoop.IsRunning;

        /// <summary>
        /// The folder for data kept between runs; created when missing.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable(DataPathVariable);
                if (string.IsNullOrEmpty(path))
                {
                    string root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify);
                    if (string.IsNullOrEmpty(root))
                    {
                        root = Path.GetTempPath();
                    }
                    path = Path.Combine(root, "IXNOREN");
                }
                path = Path.GetFullPath(path);
                Directory.CreateDirectory(path);
                return path.Replace('\\', '/');
            }
        }

        /// <summary>
        /// Ends the game: at the end of the current frame, or at once when called between frames.
        /// </summary>
        public static void Quit()
        {
            EngineLoop.RequestQuit();
        }
    }
}
